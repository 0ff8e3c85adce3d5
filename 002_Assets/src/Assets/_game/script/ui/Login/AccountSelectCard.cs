/*
 * Fills one account card from a login conflict, with a fallback for each missing piece: a
 * localized unknown-user name, no image load, zero cash and crypto, level 1 and zero XP. Each UI
 * reference is optional and skipped when unassigned. The use button sends the card's own conflict
 * back to the given callback.
 */
using pelvotro.pangolin.commands;
using pelvotro.pangolin.config;
using pelvotro.pangolin.network;
using TorviNex.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui.Login
{
	public class AccountSelectCard : MonoBehaviour
	{
		[SerializeField] private Text profileName;
		[SerializeField] private Text profileCash;
		[SerializeField] private Text profileDiamonds;
		[SerializeField] private Image profileImage;
		[SerializeField] private ButtonSymbol useButton;
		[SerializeField] private Text loginType;
		[SerializeField] private LevelAndXpIndicator levelAndXpIndicator;

		public void Setup(PangolinLoginConflict login, System.Action<PangolinLoginConflict> handleSelected)
		{
			BasicPlayerInfo profile = login.playerBasicInfo;
			// With no callback the button is left without a click action.
			if (handleSelected != null && useButton)
			{
				useButton.SetOnClick(() => { handleSelected(login); });
			}

			if (loginType)
			{
				string type = login.loginBy.ToString().ToLower();
				loginType.text = Lang.Tran("accountconflict-type-" + type, type);
			}

			if (profileName)
			{
				profileName.text = profile != null && !string.IsNullOrEmpty(profile.name) ?
					profile.name :
					Lang.Tran("accountconflict-card-name-unknown", "New User");
			}

			if (profileImage && profile != null && !string.IsNullOrEmpty(profile.profileImage))
			{
				ResourceCache.LoadSpriteIntoImage(profile.profileImage, profileImage);
			}

			SetResourceLabel(profile, profileCash, ResourceType.Cash);
			SetResourceLabel(profile, profileDiamonds, ResourceType.Crypto);

			if (levelAndXpIndicator)
			{
				// The level comes from the Rank resource; a null profile or a missing Rank entry
				// gives level 1, and a missing XP entry gives 0.
				Resource l = profile?.resources.Find(s => s.type == ResourceType.Rank);
				Resource xp = profile?.resources.Find(r => r.type == ResourceType.XpAmount);

				levelAndXpIndicator.Setup(l?.amount ?? 1, xp?.amount ?? 0);
			}
		}

		private static void SetResourceLabel(BasicPlayerInfo profile, Text label, ResourceType resourceType)
		{
			if (label)
			{
				// A null profile or a missing resource entry shows 0, passed through
				// AddCommasToNumber.
				Resource l = profile?.resources.Find(r => r.type == resourceType);
				label.text = StringUtils.AddCommasToNumber(l?.amount ?? 0);
			}
		}
	}
}
