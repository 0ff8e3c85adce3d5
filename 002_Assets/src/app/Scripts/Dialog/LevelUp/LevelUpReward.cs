/*
 * Builds and updates one reward entry on the level-up dialog's track. Create instantiates the
 * prefab under a parent, keeps the dialog and level, writes the level number and fills the reward
 * symbols. SetState turns on exactly one of four state roots. Reward plays the resource effects
 * through the dialog, then marks the entry Earned.
 */
using System.Collections;
using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One level of the level-up dialog's track: the level and what reaching it gives, in the state the player is at.
/// </summary>
public class LevelUpReward : MonoBehaviour
{
	public const string PrefabPath = "UIPrefabs/LevelUp/Reward";

	public enum RewardStates
	{
		Locked,
		Unearned,
		Ready,
		Earned,
	}

	public Text LevelLabel;
	public ResourceSymbol[] RewardSymbols = new ResourceSymbol[0];
	public GameObject LockedRoot;
	public GameObject UnearnedRoot;
	public GameObject ReadyRoot;
	public GameObject EarnedRoot;

	private LevelUpDialog dialog;
	private PlayerLevelTemplate level;

	public RewardStates State { get; private set; }

	public static LevelUpReward Create(LevelUpDialog dialog, PlayerLevelTemplate level, RectTransform parent, bool worldPositionStays)
	{
		var instance = Instantiate(ResourceCache.Load<LevelUpReward>(PrefabPath), parent, worldPositionStays);

		instance.dialog = dialog;
		instance.level = level;
		if (instance.LevelLabel != null && level != null)
			instance.LevelLabel.text = level.Level.ToString();

		for (int i = 0; i < instance.RewardSymbols.Length; i++)
		{
			var symbol = instance.RewardSymbols[i];
			// Symbols past the end of the level's rewards are hidden, and so are all of them when
			// level is null. Rewards beyond the symbol count get no symbol: with 3 symbols and 2
			// rewards, 0 and 1 are shown and 2 is hidden.
			bool hasReward = level != null && i < level.Rewards.Length;
			GameObjectUtils.SetActiveIfExists(symbol, hasReward);
			if (hasReward)
				symbol.Set(level.Rewards[i].type, level.Rewards[i].amount);
		}

		return instance;
	}

	/// <summary>
	/// Only the dialog is set here. An instance whose level was never given by Create plays no
	/// effects in Reward.
	/// </summary>
	public void Init(LevelUpDialog dialog)
	{
		this.dialog = dialog;
	}

	public void SetState(RewardStates state)
	{
		State = state;
		GameObjectUtils.SetActiveIfExists(LockedRoot, state == RewardStates.Locked);
		GameObjectUtils.SetActiveIfExists(UnearnedRoot, state == RewardStates.Unearned);
		GameObjectUtils.SetActiveIfExists(ReadyRoot, state == RewardStates.Ready);
		GameObjectUtils.SetActiveIfExists(EarnedRoot, state == RewardStates.Earned);
	}

	/// <summary>
	/// Shows the level's rewards going to the player (the profile gave them on levelling up) and marks it earned.
	/// </summary>
	public IEnumerator Reward(bool skip)
	{
		// Each reward's effect is awaited before the next one starts. With skip, or a missing
		// level, dialog or effects, the entry goes straight to Earned.
		if (level != null && dialog != null && dialog.RewardEffects != null && !skip)
		{
			foreach (var reward in level.Rewards)
			{
				yield return dialog.RewardEffects.AddResource(new RewardEffects.RewardEffectParameters(reward.type, reward.amount,
					origin: transform as RectTransform, autoUpdateUI: true));
			}
		}

		SetState(RewardStates.Earned);
	}
}
