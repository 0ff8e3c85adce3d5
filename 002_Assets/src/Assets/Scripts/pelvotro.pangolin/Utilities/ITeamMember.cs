using UnityEngine;

/// <summary>
/// Implementors represent an actor on the field of play, and should have an opposing allegiance based on the local
/// player's allegiance
/// </summary>
public interface ITeamMember
{
	Teams Team{get;}
}

public enum Teams
{
	/// <summary>
	/// Player aliases Friendly, so Player and Friendly compare equal.
	/// </summary>
	Friendly, Enemy, Player = Friendly
}
