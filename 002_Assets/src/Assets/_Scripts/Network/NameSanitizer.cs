/*
 * Masks configured bad words in a name. Sanitize runs the words in turn over the current name, so
 * text put in by one word can be matched by a later one. Hits are found in a canonical copy of the
 * same length as the name, which lets the positions found there cut the name itself, and Matches
 * lets a word's mode demand a word boundary before it, after it or on both sides.
 */
using System.Text;
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.Util
{
    /// <summary>
    /// Replaces the bad words of the name config in players' names. Letters match whatever their case, and the
    /// characters of each EquivalentCharacters entry (e.g. "o0") match each other; a bad word with no replacement
    /// becomes asterisks.
    /// </summary>
    public class NameSanitizer
    {
        private readonly NameConfig config;

        public NameSanitizer(NameConfig config)
        {
            this.config = config;
        }

        public string Sanitize(string name)
        {
            if (string.IsNullOrEmpty(name) || config == null || config.BadWords == null)
                return name;

            foreach (WordSanitizations word in config.BadWords)
            {
                if (word == null || string.IsNullOrEmpty(word.BadWord))
                    continue;

                // The bad word is folded the same way as the name, so with an "o0" group "bob"
                // matches "B0B".
                string badWord = Canonical(word.BadWord);
                // Asterisks count the bad word's length, so "bob" becomes "***"; a replacement of
                // another length moves the later text, which is why the canonical name is rebuilt
                // for every word.
                string replacement = string.IsNullOrEmpty(word.ReplacementWord) ? new string('*', word.BadWord.Length) : word.ReplacementWord;
                var result = new StringBuilder();
                string canonicalName = Canonical(name);
                int start = 0;
                // Each search restarts one past the last hit, so overlapping hits are found.
                for (int at = canonicalName.IndexOf(badWord, System.StringComparison.Ordinal); at >= 0; at = canonicalName.IndexOf(badWord, at + 1, System.StringComparison.Ordinal))
                {
                    // Hits overlapping a replaced one are dropped: in "aaaa" with "aa", hits at 0
                    // and 2 are replaced and the one at 1 is skipped.
                    if (at < start || !Matches(canonicalName, at, badWord.Length, word.Mode))
                        continue;
                    result.Append(name, start, at - start).Append(replacement);
                    start = at + badWord.Length;
                }
                // Copies the tail after the last replaced hit; with no hits the name comes back
                // unchanged.
                name = result.Append(name, start, name.Length - start).ToString();
            }

            return name;
        }

        private static bool Matches(string text, int at, int length, WordSanitizationMode mode)
        {
            // Boundaries are judged on the canonical text, where any letter or digit counts as
            // inside a word: in "a-bob", "bob" at 2 starts a word.
            bool startsWord = at == 0 || !char.IsLetterOrDigit(text[at - 1]);
            bool endsWord = at + length == text.Length || !char.IsLetterOrDigit(text[at + length]);
            switch (mode)
            {
                case WordSanitizationMode.StartOfWordOnly:
                    return startsWord;
                case WordSanitizationMode.EndOfWordOnly:
                    return endsWord;
                case WordSanitizationMode.WholeWordOnly:
                    return startsWord && endsWord;
                // Any other mode, including an unlisted value, matches anywhere.
                default:
                    return true;
            }
        }

        // The text with each character lower-cased and replaced by the first of its equivalents (same length).
        private string Canonical(string text)
        {
            var chars = text.ToLowerInvariant().ToCharArray();
            if (config.EquivalentCharacters != null)
            {
                for (int i = 0; i < chars.Length; i++)
                {
                    foreach (string group in config.EquivalentCharacters)
                    {
                        // The first group holding the character wins, so a character listed in two
                        // groups folds by the earlier one.
                        if (!string.IsNullOrEmpty(group) && group.ToLowerInvariant().IndexOf(chars[i]) >= 0)
                        {
                            chars[i] = char.ToLowerInvariant(group[0]);
                            break;
                        }
                    }
                }
            }
            return new string(chars);
        }
    }
}
