using System;
using System.IO;
using pelvotro.eventbus;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using valvivex;
using UnityEngine;

/// <summary>
/// Keeps the player's profile on the device (its UserProfileTO bytes in the persistent data folder) and hands
/// each saved copy to the network, which sends it to the server as an UpdateProfileAuditCommand.
/// A profile received from the server replaces the one held.
/// </summary>
public class PlayerProfileUtil
{
	public const string LogCh = "profile";
	private const string ProfileFileName = "profile.bytes";

	private readonly EventBus bus;

	public PlayerProfileUtil(EventBus bus)
	{
		this.bus = bus;
		bus.AddListener<UserProfileReceived>(HandleUserProfileReceived);
	}

	public PlayerProfile Profile { get; private set; }

	public bool NeedsSaving
	{
		get { return Profile != null && Profile.IsDirty; }
	}

	public static string ProfilePath
	{
		get { return Path.Combine(Application.persistentDataPath, ProfileFileName); }
	}

	/// <summary>
	/// Loads the profile saved on this device, or makes a new one when there is none (or it can't be read).
	/// </summary>
	public void LoadFromDisk()
	{
		UserProfileTO userProfile = null;
		if (File.Exists(ProfilePath))
		{
			try
			{
				userProfile = ProtoItem.FromBytes<UserProfileTO>(File.ReadAllBytes(ProfilePath));
			}
			catch (Exception e)
			{
				Logger.ErrorCh(LogCh, ErrorCodes.CorruptSave, "Couldn't read the saved profile, starting a new one", e);
			}
		}

		SetProfile(new PlayerProfile());
		if (userProfile != null)
		{
			Profile.PopulateFromTO(userProfile);
			Profile.ClearDirty();
			Logger.InfoCh(LogCh, "Loaded profile", Profile.GetServerOrLocalClide());
		}
		else
		{
			Profile.InitNewProfile();
			Logger.InfoCh(LogCh, "Made a new profile", Profile.LocalClide);
		}

		bus.Fire(new LoadEvent { profile = Profile });
	}

	private void SetProfile(PlayerProfile profile)
	{
		if (Profile != null)
		{
			Profile.EventBus.RemoveChildBusListener(bus);
			Profile.Dispose();
		}

		Profile = profile;
		// What happens in the profile is heard on the app's bus too.
		Profile.EventBus.AddChildBusListener(bus);
	}

	/// <summary>
	/// Writes the profile to the device; returns the copy that was written.
	/// </summary>
	public UserProfileTO Save()
	{
		var userProfile = Profile.PopulateToTO();
		var tempPath = ProfilePath + ".tmp";
		File.WriteAllBytes(tempPath, userProfile.ToBytes());
		File.Copy(tempPath, ProfilePath, true);
		File.Delete(tempPath);

		Profile.ClearDirty();
		bus.Fire(new SaveEvent { profile = Profile });
		return userProfile;
	}

	public void SaveAndSend()
	{
		if (Profile == null)
			return;

		bool sendSoon = Profile.NeedsSendingSoon;
		Save();

		// The network attaches the profile as it stands to the command, and drops older profile sends it supersedes.
		var network = App.Instance != null ? App.Instance.Network : null;
		if (network != null)
			network.EnqueueRequest(new UpdateProfileAuditCommand(), sendSoon);
	}

	private void HandleUserProfileReceived(UserProfileReceived received)
	{
		// An older util that the app has replaced keeps no profile of its own.
		if (Profile == null || received.profileTo == null || (App.Instance != null && App.Instance.ProfileUtil != this))
			return;

		Profile.PopulateFromTO(received.profileTo);
		Save();
		bus.Fire(new LoadEvent { profile = Profile });
	}
}
