/*
 * Fills one league tier's card on a city map from a LeagueRoomTemplate. It compares the template's
 * tier with the player's current league tier to show the card as done, active or locked. Init sets
 * portraits, texts, connector lines, colours and icons, and wires the info button to the supplied
 * LeagueViewInfo. The two Play methods fire the optional promotion or defeat animation sequences.
 */
using pelvotro.pangolin.config;
using pelvotro.rpc;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class LeagueElement : MonoBehaviour
{
	#region Serialized

	[SerializeField]
	private Image[] CharacterSprites;

	[SerializeField]
	private Text CharacterText;

	[SerializeField]
	private Text LeagueText;

	[SerializeField]
	private UnityEngine.UI.Text ScoreText;

	[SerializeField]
	private Image MapSprite;

	[SerializeField]
	private Image CrossSprite;

	[SerializeField]
	private Image[] UpperConnectorImages;

	[SerializeField]
	private Image[] LowerConnectorImages;

	[SerializeField]
	private Image OutlineSprite;

	[SerializeField]
	private Image WheelSprite;

	[SerializeField]
	private Image GangSprite;

	[SerializeField]
	private GameObject[] ActiveRoots;

	[SerializeField]
	private GameObject[] CompleteRoots;

	[SerializeField]
	private GameObject CaptionRoot;

	[SerializeField]
	private Button InfoButton;

	[SerializeField]
	private Image QuestionMark;

	[SerializeField]
	private UnityEngine.Color ActiveColor = UnityEngine.Color.white;

	[SerializeField]
	private UnityEngine.Color CompleteColor = UnityEngine.Color.white;

	[SerializeField]
	private UnityEngine.Color LockedColor = UnityEngine.Color.white;

	[SerializeField]
	private UIAnimSequence Defeat;

	[SerializeField]
	private UIAnimSequence Promoted;

	#endregion

	public void Init(LeagueRoomTemplate template, int prevCityPath, LeagueViewInfo info)
	{
		// Tiers below the player's tier count as done, the equal tier as active, and any higher
		// tier as locked (both flags false). For example, player tier 3 makes tier 2 done, tier 3
		// active and tier 4 locked.
		bool isDone = App.Instance.Profile.LeagueTier > template.Tier;
		bool isActive = App.Instance.Profile.LeagueTier == template.Tier;

		Sprite[] spriteSheet = Resources.LoadAll<Sprite>("Characters/Characterstile");

		if (!string.IsNullOrEmpty(template.BossPortrait))
		{
			// Every portrait image gets the same sprite, looked up by name in the loaded sheet; if
			// no sprite matches, the images keep whatever sprite they already had.
			for (int i = 0; i < CharacterSprites.Length; ++i)
			{
				Sprite sprite = ArrayUtils.Find<Sprite>(spriteSheet, s => s.name == template.BossPortrait_Half);
				if (sprite != null)
				{
					CharacterSprites[i].sprite = sprite;
				}
			}
		}

		Lang.SetTran(LeagueText, template.Name);
		// The boss score is comma-grouped (12000 becomes 12,000) and substituted into the [Number]
		// placeholder.
		Lang.SetTran(ScoreText, "number-points", "Number", StringUtils.AddCommasToNumber(template.BossScoreToBeat), "[Number]pts");

		ScoreText.enabled = isActive;

		CharacterText.text = isDone ? Lang.Tran(template.Complete) : Lang.Tran(template.Subtitle);

		if (!string.IsNullOrEmpty(template.BackgroundSprite))
		{
			ResourceCache.LoadSpriteIntoImage(template.BackgroundSprite, MapSprite);
		}

		CrossSprite.enabled = isDone;

		foreach (GameObject go in ActiveRoots)
		{
			go.SetActive(isActive);
		}

		foreach (GameObject go in CompleteRoots)
		{
			go.SetActive(isDone);
		}

		// Only the lower connector whose index equals the previous city's path is shown, and its
		// colour follows the card's three states.
		for (int i = 0; i < LowerConnectorImages.Length; ++i)
		{
			LowerConnectorImages[i].gameObject.SetActive(prevCityPath == i);
			LowerConnectorImages[i].color = isActive ? ActiveColor : isDone ? CompleteColor : LockedColor;
		}

		for (int i = 0; i < UpperConnectorImages.Length; ++i)
		{
			// Likewise, only the upper connector at this template's own CityPath index is shown.
			UpperConnectorImages[i].gameObject.SetActive(template.CityPath == i);
			UpperConnectorImages[i].color = isActive ? LockedColor : isDone ? CompleteColor : LockedColor;
		}

		OutlineSprite.color = isDone ? CompleteColor : LockedColor;

		ResourceCache.LoadSpriteIntoImage(template.WheelIcon, WheelSprite);
		ResourceCache.LoadSpriteIntoImage(template.GangIcon, GangSprite);

		CaptionRoot.SetActive(isDone || isActive);

		// The listener calls Activate on the LeagueViewInfo passed to this Init, with this card's
		// template.
		InfoButton.onClick.AddListener(() => info.Activate(template));
		InfoButton.interactable = isActive;
		QuestionMark.enabled = isActive;
	}

	public void PlayPromoteAnimation()
	{
		if (Promoted != null)
		{
			Promoted.OnTriggerSequence();
		}
	}

	public void PlayDefeatAnimation()
	{
		if (Defeat != null)
		{
			Defeat.OnTriggerSequence();
		}
	}
}
