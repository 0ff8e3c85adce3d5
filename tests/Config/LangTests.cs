/*
 * Tests Lang.Tran and SALang lookups against the baked English LangConfig. A found key returns its
 * translation. A missing key returns the fallback text with its [name] placeholders filled from
 * the name/value pairs, or returns the key itself when no fallback is given.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests.Config
{
    // Translations come from the baked LangConfig in Resources/config (English).
    public class LangTests
    {
        public LangTests()
        {
            Environment.SetEnvironmentVariable(Application.DataPathVariable, Path.Combine(Path.GetTempPath(), "pangolin-lang-tests"));
            // Cleared so no handler left by an earlier test carries over.
            LangConfigHandler.Instance = null;
        }

        [Fact]
        public void AMissingKeyFallsBackToTheTextGivenWithItsReplacementsFilledIn()
        {
            Assert.Equal("OK", Lang.Tran("CallToAction_OK", "Okay"));
            // The pair "count","3" fills [count] in the fallback, giving "3 left".
            Assert.Equal("3 left", Lang.Tran("no-such-text", "count", "3", "[count] left"));
            Assert.Equal("no-such-text", Lang.Tran("no-such-text"));
        }

        [Fact]
        public void SALangAsksTheLangConfigAndItsAnswersDoNotGoRoundInCircles()
        {
            var handler = LangConfigHandler.Instance;

            Assert.True(SALang.HasTran("quit-prompt"));
            Assert.False(handler.HasTran("no-such-text"));
            Assert.Equal("No, stay", SALang.Tran("quit-cancel", "Stay"));
        }
    }
}
