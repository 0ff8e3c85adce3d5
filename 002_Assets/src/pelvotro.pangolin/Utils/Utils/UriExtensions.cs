/*
 * Extension that turns a URI's query into a dictionary using a regex over PathAndQuery. Values are
 * raw substrings with no percent-decoding.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public static class UriExtensions
{
    private static readonly Regex _regex = new Regex(@"[?|&]([\w\.]+)=([^?|^&]+)");

    public static Dictionary<string, string> ParseQueryString(this Uri uri)
    {
        var match = _regex.Match(uri.PathAndQuery);
        var paramaters = new Dictionary<string, string>();

        while (match.Success)
        {
            // Dictionary.Add throws ArgumentException on a repeated key, as in ?a=1&a=2.
            paramaters.Add(match.Groups[1].Value, match.Groups[2].Value);
            match = match.NextMatch();
        }
        return paramaters;
    }
}
