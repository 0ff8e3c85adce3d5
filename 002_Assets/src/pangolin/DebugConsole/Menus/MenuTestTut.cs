/*
 * Collects the onboarding flow ids and turns each one into a slash-separated path.
 * SplitCommonPrefixes sorts the ids and records the shared prefix of each adjacent pair, shortest
 * first. It then inserts '/' into each id after every matching prefix that is at least two
 * characters longer than the previous split. The production hook is empty.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using DebugConsole;
using JsonFx.Json;
using pelvotro.eventbus;
using pelvotro.pangolin.Util;
using pelvotro.pangolin.analytics;
using Fabric;

namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuTestTut : IDebugMenu
    {
        #region Member methods
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
            string[] tutIds = Array.ConvertAll(
                GameConfigHandler.Instance.Data.OnboardingFlows,
                (f) => f.id
            );

            string[] tutIdsSplit = SplitCommonPrefixes(tutIds);
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }
        #endregion Member methods
        #region Local methods
        private static string[] SplitCommonPrefixes(string[] ids)
        {
            List<string> prefixes = new List<string>();
            // Sorting makes ids that share a prefix adjacent, which matters because only
            // neighbours are compared below.
            Array.Sort(ids);
            for (int i = 1; i < ids.Length; i++)
            {
                string a = ids[i - 1];
                string b = ids[i];
                int firstDifferenceIndex = FindFirstDifference(a, b);
                // A result of 0 means the pair shares no leading character, so no prefix is
                // recorded; identical prefixes from several pairs are all kept.
                if (firstDifferenceIndex > 0)
                {
                    prefixes.Add(a.Substring(0, firstDifferenceIndex));
                }
            }
            prefixes.Sort((a, b) => a.Length - b.Length);

            string[] idsSplit = new string[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                string id = ids[i];
                string idSplit = id;
                int prefixConsumed = 0;
                for (int j = 0; j < prefixes.Count; j++)
                {
                    string prefix = prefixes[j];
                    // For "tut_a1", "tut_a2" and "tut_b" the prefixes are "tut_" and "tut_a", and
                    // "tut_a1" becomes "tut_/a1"; "tut_a" is skipped because it is only one
                    // character past the last split.
                    if (prefix.Length >= prefixConsumed + 2   
                        && id.StartsWith(prefix, StringComparison.Ordinal))
                    {
                        // The index is shifted by the slashes already inserted: prefixes "ab" and
                        // "abcd" turn "abcde" into "ab/cde" and then insert at 4+1=5, giving
                        // "ab/cd/e".
                        int expectedSplitIndex = prefix.Length + idSplit.Length - id.Length;
                        idSplit = idSplit.Insert(expectedSplitIndex, "/");
                        prefixConsumed = prefix.Length;
                    }
                }
                idsSplit[i] = idSplit;
            }
            return idsSplit;
        }

        private static int FindFirstDifference(string a, string b)
        {
            int firstDifference = -1;
            // When one string is a prefix of the other, the loop ends at the shorter length, so
            // "ab" against "abc" returns 2.
            for (firstDifference = 0; firstDifference < a.Length && firstDifference < b.Length; firstDifference++)
            {
                if (a[firstDifference] != b[firstDifference])
                {
                    break;
                }
            }
            return firstDifference;
        }

        #endregion Local methods
    }
}
