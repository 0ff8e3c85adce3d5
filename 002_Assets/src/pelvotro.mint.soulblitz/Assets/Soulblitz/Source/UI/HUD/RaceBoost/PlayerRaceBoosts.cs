using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;

/// <summary>
/// The race boosts the player has chosen for the next race. Each boost costs one of its quantity currency when a
/// race starts, and puts its race buff on the player's vehicle (again after a continue, if the boost says so).
/// </summary>
public class PlayerRaceBoosts : IProfileComponent
{
	private readonly PlayerProfile profile;
	private readonly List<string> selectedBoosts = new List<string>();
	private readonly List<RaceBoostTemplate> appliedThisRace = new List<RaceBoostTemplate>();

	public PlayerRaceBoosts(PlayerProfile profile)
	{
		this.profile = profile;
	}

	public void Dispose()
	{
	}

	public void PopulateFromTO(UserProfileTO userProfile)
	{
		selectedBoosts.Clear();
		selectedBoosts.AddRange(userProfile.SelectedBoosts);
	}

	public void PopulateToTO(UserProfileTO userProfile)
	{
		userProfile.SelectedBoosts = selectedBoosts.ToArray();
	}

	public bool IsSelected(RaceBoostTemplate template)
	{
		return template != null && selectedBoosts.Contains(template.id);
	}

	public bool IsSelectedByQuantityResource(ResourceType type)
	{
		foreach (var template in GameConfigHandler.Instance.Data.RaceBoostTemplates)
		{
			if (template.quantityCurrency == type && IsSelected(template))
				return true;
		}
		return false;
	}

	public void ToggleBoost(RaceBoostTemplate template)
	{
		if (template == null)
			return;

		bool isSelected = !IsSelected(template);
		if (isSelected)
			selectedBoosts.Add(template.id);
		else
			selectedBoosts.Remove(template.id);

		profile.MarkDirty();
		profile.EventBus.Fire(new RaceBoostSelected { template = template, isSelected = isSelected });
	}

	/// <summary>
	/// At the start of a race: the selected boosts the player still has are spent and their buffs applied; a boost
	/// whose currency has run out is deselected.
	/// </summary>
	public void ApplySelectedBoosts(GameSessionModel gameSession)
	{
		appliedThisRace.Clear();
		if (gameSession.Settings != null && !gameSession.Settings.UseBoosts)
			return;
		foreach (var template in GameConfigHandler.Instance.Data.RaceBoostTemplates)
		{
			if (!template.enabled || !IsSelected(template))
				continue;

			if (profile.Resources.Spend(template.quantityCurrency, 1, RewardTerminal.RaceCost))
			{
				appliedThisRace.Add(template);
				if (template.raceBuff != null)
					gameSession.PlayerVehicle.Buffs.AddBuff(template.raceBuff);
			}

			if (profile.Resources.Get(template.quantityCurrency) <= 0)
				ToggleBoost(template);
		}
	}

	public void ApplySelectedBoostsForContinue(GameSessionModel gameSession)
	{
		foreach (var template in appliedThisRace)
		{
			if (template.reactivateOnContinue && template.raceBuff != null)
				gameSession.PlayerVehicle.Buffs.AddBuff(template.raceBuff);
		}
	}
}
