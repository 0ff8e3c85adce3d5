/*
 * Fills one leaderboard row (portrait, name and formatted score) from a league room entry, with
 * flags to skip any of the three. A null entry leaves the row untouched.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.Util;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class LeaderboardPlayer
{
    public Image ProfilePicture;
    public Text Name;
    public Text Score;
    public Pop Popper;

    public void Set(LeagueRoomEntryModel playerTO, long score, bool updateName = true, bool updatePicture = true, bool updateScore = true)
    {
        if (playerTO == null)
            return;

        if (updatePicture)
        {
            ResourceCache.LoadSpriteIntoImage(playerTO.PortraitSprite, ProfilePicture);
        }

        if (updateName)
        {
            Name.text = LeaderboardUtil.GetName(playerTO);
        }

        if (updateScore)
        {
            Score.text = ScoreTracker.GetCommaShortenedScore(score, false);
        }

        // The pop animation plays when the name or picture is refreshed, but not for score-only
        // updates, and only if a Popper is assigned.
        if (updateName || updatePicture)
        {
            if (Popper != null)
            {
                Popper.PopBegin(true);
            }
        }
    }
}
