/*
 * Checks that a NameSanitizer built from one config matches bad words ignoring case, treats each
 * character set in EquivalentCharacters as interchangeable, and honors each word's mode.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.Util;
using Xunit;

namespace Pangolin.Tests.Network
{
    public class NameSanitizerTests
    {
        [Fact]
        public void BadWordsAreReplacedWhateverTheirCaseOrLookalikesAndOnlyWhereTheirModeSays()
        {
            var sanitizer = new NameSanitizer(new NameConfig
            {
                EquivalentCharacters = new[] { "a4@", "o0" },
                BadWords = new[]
                {
                    new WordSanitizations { BadWord = "bad", Mode = WordSanitizationMode.WholeWordOnly },
                    new WordSanitizations { BadWord = "toad", ReplacementWord = "frog", Mode = WordSanitizationMode.Anywhere },
                },
            });

            // "B4D" matches "bad" because 4 is listed with a, and with no ReplacementWord the word
            // becomes "***".
            Assert.Equal("*** Racer", sanitizer.Sanitize("B4D Racer"));
            // WholeWordOnly leaves "bad" alone inside "Badger".
            Assert.Equal("Badger", sanitizer.Sanitize("Badger"));
            // Anywhere matches "T04d" inside "MegaT04dX" and puts "frog" in its place, keeping the
            // text around it.
            Assert.Equal("MegafrogX", sanitizer.Sanitize("MegaT04dX"));
        }
    }
}
