/*
 * Shows the player's current league room: its name, its leaderboard sprite, and either the boss to
 * beat or a won marker. It refreshes on start and on every league promotion event.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui.League
{
	public class LeagueInfoWidget : MonoBehaviour
	{
		[SerializeField] private Text LeagueName;

		[SerializeField] private Image LeagueImage;

		[SerializeField] private LeaderboardElement LeaderboardBossElement;

		[SerializeField] private GameObject WonObject;
		
		private void Start()
		{
			App.Instance.Bus.AddListener<LeaguePromotionEvent>(HandleLeaguePromotion, gameObject);

			Refresh();
		}

		private void HandleLeaguePromotion(LeaguePromotionEvent obj)
		{
			Refresh();
		}

		private void Refresh()
		{
			PlayerProfile profile = App.Instance.Profile;
			LeagueRoomTemplate room = GameConfigHandler.Instance.GetLeagueRoom(profile.LeagueTier);
			Lang.SetTran(LeagueName, room.Name);
			ResourceCache.LoadSpriteIntoImage(room.LeaderboardSprite, LeagueImage);

			// The player has won only after killing the boss of the last tier, which is recognised
			// by there being no room for the next tier. For example, if GetLeagueRoom returns null
			// for tier 6, a tier-5 player who killed the boss sees the won marker instead of the
			// boss.
			bool didWin = profile.LeagueBossKilled && GameConfigHandler.Instance.GetLeagueRoom(profile.LeagueTier + 1) == null;
			GameObjectUtils.SetActiveIfExists(WonObject, didWin);
			GameObjectUtils.SetActiveIfExists(LeaderboardBossElement, !didWin);
			if (!didWin)
			{
				LeaderboardBossElement.SetForBoss(room.BossScoreToBeat, Lang.Tran(room.BossName), room.BossPortrait,
					Lang.Tran(room.Subtitle), room.GangIcon, profile.LeagueBossKilled);
			}
		}
	}
}
