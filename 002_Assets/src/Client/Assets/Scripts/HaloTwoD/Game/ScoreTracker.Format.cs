using System.Globalization;

public partial class ScoreTracker
{
    // A score as the game shows it: whole up to a million, then in thousands (K), and from a billion in millions (M);
    // with thousands separators when commas is set.
    public static string GetCommaShortenedScore(long score, bool commas = true)
    {
        string suffix = string.Empty;
        long abs = score < 0 ? -score : score;
        if (abs >= 1000000000L)
        {
            score /= 1000000L;
            suffix = "M";
        }
        else if (abs >= 1000000L)
        {
            score /= 1000L;
            suffix = "K";
        }

        return score.ToString(commas ? "N0" : "0", CultureInfo.InvariantCulture) + suffix;
    }
}
