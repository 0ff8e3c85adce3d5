using System;

/// <summary>
/// Dotted version strings ("1.39.1.5667") compared part by part as numbers; missing parts count as 0.
/// </summary>
public static class VersionCompare
{
	public static Version ParseVersion(string version)
	{
		var parts = new int[4];
		if (!string.IsNullOrEmpty(version))
		{
			string[] pieces = version.Trim().Split('.');
			for (int i = 0; i < pieces.Length && i < parts.Length; i++)
			{
				int value;
				parts[i] = int.TryParse(pieces[i], out value) && value > 0 ? value : 0;
			}
		}
		return new Version(parts[0], parts[1], parts[2], parts[3]);
	}

	// Less than 0 when a is the older version, 0 when equal, more than 0 when a is newer.
	public static int Compare(string a, string b)
	{
		return ParseVersion(a).CompareTo(ParseVersion(b));
	}
}
