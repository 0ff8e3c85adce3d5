using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Standard UI element for showing the Level as a digit and progress to next level as a slider.
/// </summary>
namespace pelvotro.pangolin.ui
{
	public class LevelAndXpIndicator : MonoBehaviour
	{
		[SerializeField]
		Text Level;

		[SerializeField]
		Slider XP;

		public void Setup(PlayerProfile playerProfile)
		{
			int level = playerProfile.Resources.Level;
			int xp = playerProfile.Resources.Get(ResourceType.XpAmount);
			Setup(level, xp);
		}

		public void Setup(int level, int xp)
		{
			PlayerLevelTemplate playerLevel = GameConfigHandler.Instance.GetPlayerLevel(level);
			PlayerLevelTemplate playerLevelNextLevel = GameConfigHandler.Instance.GetPlayerLevel(level + 1);
			if (XP)
			{
				// The slider spans this level's XP threshold to the next level's. A missing
				// template gives a minimum of 0; with no next level, the maximum is int.MaxValue.
				XP.minValue = playerLevel?.XpRequired ?? 0;
				XP.maxValue = playerLevelNextLevel?.XpRequired ?? int.MaxValue;
				XP.value = xp;
			}

			if (Level)
			{
				Level.text = level.ToString();
			}
		}
	}
}
