using System;
using System.Collections;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;

/// <summary>
/// Shows the player what they were given outside a race: the chest dialog for an awarded chest and the level-up
/// dialog for the levels gained. In a race FinishedHUD shows chests itself. Parts of the game that must not be
/// interrupted add a suppressant while they run.
/// </summary>
public class RewardHandler
{
	public const string LogCh = "reward";
	public const string LevelUpDialogPath = "UIPrefabs/LevelUp/LevelUpDialog";

	public readonly List<Func<bool>> NotificationSuppressants = new List<Func<bool>>();

	private App app;
	private LevelUpDialog levelUpDialog;

	public void Init(App app)
	{
		this.app = app;
		app.Bus.AddListener<ChestAwardingEvent>(HandleChestAwarding);
		app.Bus.AddListener<LevelUpEvent>(HandleLevelUp);
		app.Bus.AddListener<ServerRewardClaimStartEvent>(HandleServerRewardClaimStart);
		app.Bus.AddListener<VaultUnlockEvent>(HandleVaultUnlock);
	}

	public bool AreNotificationsSuppressed()
	{
		foreach (var suppressant in NotificationSuppressants)
		{
			if (suppressant != null && suppressant())
				return true;
		}
		return false;
	}

	private void HandleChestAwarding(ChestAwardingEvent e)
	{
		if (app.IsGameActive || e.Rewards == null || e.Rewards.Length == 0)
			return;

		app.StartCoroutine(OpenChestRewardDialog_Sequence(e.ChestTemplate, e.Rewards, app.Profile.Resources.Level, !e.UserInitiated));
	}

	// Rewards the server granted (a sync's, a purchase's) are claimed from it; ServerRewardClaimCompleteEvent follows.
	private void HandleServerRewardClaimStart(ServerRewardClaimStartEvent e)
	{
		app.Network.EnqueueRequest(ConsumeRewardsCommand.Create(e.Rewards, e.UserInitiated), true);
	}

	// The vault menu the vault was bought from shows it opening and what it held.
	private void HandleVaultUnlock(VaultUnlockEvent e)
	{
		var vaultMenu = UnityEngine.Object.FindObjectOfType<UI.Vault.VaultMenu>();
		if (vaultMenu != null)
			vaultMenu.StartCoroutine(vaultMenu.VaultUnlockSequence(e, app.Profile.Resources.Level));
	}

	private void HandleLevelUp(LevelUpEvent e)
	{
		LevelUpDialog.LevelEventQueue.Enqueue(new LevelUpDialog.LevelEvent { FromLevel = e.OldLevel, ToLevel = e.NewLevel });

		if (!app.IsGameActive && (levelUpDialog == null || levelUpDialog.IsClosed))
		{
			var prefab = ResourceCache.Load<LevelUpDialog>(LevelUpDialogPath);
			if (prefab != null)
				levelUpDialog = app.RootUI.AddDialogPrefab(prefab);
		}
	}

	/// <summary>
	/// Opens the chest's reward dialog (the chest's prefab) on the rewards and waits until it closes.
	/// </summary>
	public static IEnumerator OpenChestRewardDialog_Sequence(ChestTemplate chest, Reward[] rewards, int playerLevelAtTimeOfReward, bool useConfirmButton)
	{
		if (chest == null || string.IsNullOrEmpty(chest.prefab))
		{
			Logger.WarnCh(LogCh, "No reward dialog for chest", chest != null ? chest.id : null);
			yield break;
		}

		var prefab = ResourceCache.Load<BaseDialog>(chest.prefab);
		var dialog = prefab != null ? App.Instance.RootUI.AddDialogPrefab(prefab) : null;
		var chestDialog = dialog as IChestRewardDialog;
		if (chestDialog == null)
		{
			Logger.WarnCh(LogCh, "Chest prefab", chest.prefab, "is not a chest reward dialog");
			yield break;
		}

		chestDialog.Show(chest, rewards, playerLevelAtTimeOfReward, useConfirmButton);
		while (!dialog.IsClosed)
			yield return null;
	}
}
