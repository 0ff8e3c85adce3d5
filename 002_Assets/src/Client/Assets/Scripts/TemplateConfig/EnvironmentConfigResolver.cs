/*
 * Picks the value that applies to the running environment from a per-environment config array, in
 * the same way for long and TimeSpan entries. Each extension method takes the first entry whose
 * environment name equals EnvironmentPrefs.environment, ignoring case. Failing that, it takes the
 * first entry with both environment and envGroup empty as a default, and failing that it returns
 * zero.
 */
using System;
using System.Security.AccessControl;
using UnityEngine;

namespace pelvotro.pangolin.config
{
    public static class EnvironmentConfigResolver
    {
        public static long GetCurrentEnvironmentValue(this EnvironmentLong[] environmentLongs)
        {
            var currentEnv = global::EnvironmentPrefs.environment;
            foreach (var environmentAmount in environmentLongs)
            {
                // An entry with an empty environment never matches here, even when the current
                // environment is empty too. Example: with current "staging" and entries
                // {environment "STAGING", 5} and {"", "", 1} the result is 5; with current "live"
                // the result is 1.
                if (!String.IsNullOrEmpty(environmentAmount.environment) && string.Equals(environmentAmount.environment, currentEnv, StringComparison.OrdinalIgnoreCase))
                    return environmentAmount.value;
            }

            //fall back to value with empty environment and envGroup
            foreach (var environmentAmount in environmentLongs)
            {
                // An entry that has an envGroup but no environment is never returned by either
                // pass.
                if (String.IsNullOrEmpty(environmentAmount.envGroup) && String.IsNullOrEmpty(environmentAmount.environment))
                    return environmentAmount.value;
            }
            
            return 0;
        }
        
        public static TimeSpan GetCurrentEnvironmentValue(this EnvironmentDuration[] environmentDurations)
        {
            var currentEnv = global::EnvironmentPrefs.environment;
            foreach (var environmentAmount in environmentDurations)
            {
                if (!String.IsNullOrEmpty(environmentAmount.environment) && String.Equals(environmentAmount.environment, currentEnv, StringComparison.OrdinalIgnoreCase))
                    return environmentAmount.value;
            }

            //fall back to value with empty environment and envGroup
            foreach (var environmentAmount in environmentDurations)
            {
                if (String.IsNullOrEmpty(environmentAmount.envGroup) && String.IsNullOrEmpty(environmentAmount.environment))
                    return environmentAmount.value;
            }

            return new TimeSpan(0);
        }
    }
}
