/*
 * Records which other accounts a player's account absorbed, keeps the 32 newest records, and works
 * out when another migration is allowed. AddPlayerAccountMigration adds the record directly if the
 * running app's profile is the target account. Otherwise it stores the record as pending in
 * environment prefs, keyed by the target clide. When a profile with that clide is loaded later,
 * PopulateFromTO moves the pending record into its list and clears the store. The static pending
 * dictionary is loaded once by the static constructor and shared by all instances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pelvotro.rpc.userservice;

public class PlayerAccountMigrations : IProfileComponent {
	private IPlayerProfile playerProfile;
    private const string PrefKeyPendingMigrations = "fastlane.PendingMigrationRecords";
    private static Dictionary<string, AccountMigrationRecord> pendingMigration = new Dictionary<string, AccountMigrationRecord>();

    static PlayerAccountMigrations() {
        LoadPendingMigrations();	
    }
    
	public PlayerAccountMigrations(IPlayerProfile playerProfile) {
		this.playerProfile = playerProfile;
	}

    public static void AddPlayerAccountMigration(LoginBy targetType, string targetClide, string otherClide) {
        // Clearing first keeps only the latest migration pending, so an earlier pending record for
        // another account is dropped.
        pendingMigration.Clear();
        
        var app = App.Instance;
        if (app != null && app.Profile != null && app.Profile.ServerClide == targetClide) {
            app.Profile.AccountMigrations.AddMigration(targetType, otherClide);
        } else {
            pendingMigration[targetClide] = new AccountMigrationRecord() { 
                loginBy = targetType, 
                timestamp = DateTime.UtcNow, 
                fromClide = otherClide
            };
        }

        // Saved right away so the pending record survives an app restart before the target account
        // logs in.
        SavePendingMigrations();
    }

    static void SavePendingMigrations() {
        var json = JsonWriter.Serialize(pendingMigration);
        EnvironmentPrefs.SetString(PrefKeyPendingMigrations, json);
        EnvironmentPrefs.Save();
    } 

    static void LoadPendingMigrations() {
        try {
            // The "{}" default yields an empty dictionary when nothing was saved. A null result or
            // a parse exception also falls back to an empty dictionary.
            var json = EnvironmentPrefs.GetString(PrefKeyPendingMigrations, "{}");
            pendingMigration = JsonReader.Deserialize<Dictionary<string, AccountMigrationRecord>>(json);

            if (pendingMigration == null) {
                pendingMigration = new Dictionary<string, AccountMigrationRecord>();
            }
        }
        catch {
            pendingMigration = new Dictionary<string, AccountMigrationRecord>();
        }
    }

    private readonly List<AccountMigrationRecord> migrationRecords = new List<AccountMigrationRecord>();

    public void Dispose() {
    }

    public void PopulateFromTO(UserProfileTO userProfile) {
        migrationRecords.Clear();
            
        foreach (var record in userProfile.AccountMigrationRecords) {
            migrationRecords.Add(record);
        }
        
        // Trimming after the load limits a large server list to its 32 newest entries.
        TrimMigrationRecords();

        // Since migration could not be served from at the time of login until the player logged in again.
        // And when serverClide is populated and data is fetched from fastlane, migration would have been called already.
        foreach (var pair in pendingMigration) {
            if (pair.Key == userProfile.ServerClide) {
                this.AddMigration(pair.Value);
                
                // Clearing inside the foreach works only because of the break right after it.
                // Without the break, the next iteration would throw for a modified collection.
                pendingMigration.Clear();
                SavePendingMigrations();
                break;
            }
        }
    }
    
    public void PopulateToTO(UserProfileTO userProfile) {
        userProfile.AccountMigrationRecords = migrationRecords.ToArray();
    }

    void TrimMigrationRecords() {
        if (migrationRecords.Count > 32) {
            // Oldest entries sit at the front because records are appended. For example, with 40
            // records, RemoveRange(0, 8) drops the first 8 and keeps the last 32.
            migrationRecords.RemoveRange(0, migrationRecords.Count - 32);
        }
    }

    public void AddMigration(LoginBy loginBy, string migratingFromClide) {
        var record = new AccountMigrationRecord();
        record.timestamp = DateTime.UtcNow;
        record.fromClide = migratingFromClide;
        record.loginBy = loginBy;
        AddMigration(record);
    }

    /// <summary>
    /// Every added record, including one moved from the pending store, is sent to analytics and
    /// marks the profile dirty.
    /// </summary>
    public void AddMigration(AccountMigrationRecord record) {
        migrationRecords.Add(record);
        TrimMigrationRecords();
        
        PangolinAnalytics.TrackAccountMigration(record.fromClide, record.loginBy);
        playerProfile.MarkDirty();
    }

    public static DateTime GetTimeMigrationAllowed(AccountMigrationRecord[] otherInfoMigrations) {
        var socialConfig = GameConfigHandler.Instance.Data.SocialConfig;

        if (socialConfig == null || socialConfig.migrationLimitAmount <= 0 || socialConfig.migrationLimitPeriod <= 0 ||
            otherInfoMigrations.Length < socialConfig.migrationLimitAmount) {
            // DateTime.MinValue means a migration is allowed now. This happens when limits are off
            // or fewer records exist than the limit.
            return DateTime.MinValue;
        }

        // The next migration is allowed at the timestamp of the record at (N+1th - X)th index which is the Xth oldest record
        // where X = record.Length - N
        Array.Sort(otherInfoMigrations, (a, b) => a.timestampMsecs.CompareTo(b.timestampMsecs));
        var i = otherInfoMigrations.Length - socialConfig.migrationLimitAmount;
        // Example: with limit 3 and 5 records, i = 2, the oldest of the newest three. The next
        // migration is allowed at that record's millisecond timestamp plus the period.
        return DateUtils.UnixMsToDateTime(otherInfoMigrations[i].timestampMsecs + socialConfig.migrationLimitPeriod);
    }
}
