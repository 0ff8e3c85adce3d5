/*
 * Scrolls the road past the player and decides which zone supplies new road pieces. Init picks the
 * starting zone and hooks the zone-change and vehicle-creation listeners. Each Tick then checks
 * the zone traveller counter, moves chunks and overlays, drops those far behind and spawns new
 * ones until the area ahead is filled. Every zone change goes through OnZoneChanged into
 * ZoneChanged, which swaps mission tags and flags the next spawned chunk as a zone boundary.
 * GameSession holds the chunk lists, active zone and last chunk template that these steps share.
 */
using UnityEngine;
using pelvotro.pangolin;
using pelvotro.pangolin.Util;
using pelvotro.pangolin.config;
using System;

public class WorldBuilderStrategy : IWorldBuilderStrategy, ITickable 
{

    public enum ZoneNotifyTypes
    {
        Difficulty,
        Vehicle,
        Obstacle
    }

    static int DebugZoneRequested = 0;

    GameSessionModel GameSession;

	public readonly Command<ZoneTemplate, ZoneNotifyTypes> OnZoneChanged = new Command<ZoneTemplate, ZoneNotifyTypes>();
    public readonly Command<RoadChunkModel> OnRoadChunkPassed = new Command<RoadChunkModel>();

	/// <summary>
	/// Set by ZoneChanged and cleared after the next chunk is spawned, so only that one chunk is
	/// created with the zone-change flag.
	/// </summary>
	bool PendingZoneChange = false;
	/// <summary>
	/// The zone that was active before the latest change; it supplies the end chunk at a boundary
	/// and the zone restored when a portal vehicle is destroyed.
	/// </summary>
	ZoneTemplate PrevZoneTemplate = null;

	/// <summary>
	/// The last floored NextZoneTraveller value seen while in a non-special zone; a higher value
	/// means a zone change is due.
	/// </summary>
	int LastZoneTraveller = 0;
	/// <summary>
	/// Chunks spawned since the last zone change; at 0 the zone's start chunk is used if it has
	/// one.
	/// </summary>
	int ZoneChunkCount = 0;

	public void Init(GameSessionModel gameSession)
	{
		GameSession = gameSession;
		ZoneTemplate[] zones = GameConfigHandler.Instance.Data.ZoneDatabase;

        // Classic
        if (GameSession.RaceSettingOverride == null)
        {
            if (GameSession.LeagueRoom.Zones == null || GameSession.LeagueRoom.Zones.Length == 0)
            {
                // No race override and no league zones: weighted random pick among non-special
                // zones.
                GameSession.ActiveZoneTemplate = ArrayRandom.SelectWeighted(zones.Length, i => zones[i].weighting,
                                                                              i => zones[i],
                                                                              a => !a.specialZone);
            }
            else
            {
                // League rooms play their zones in order, so the next one to use is index 1.
                GameSession.ActiveZoneTemplate = GameSession.LeagueRoom.Zones[0];
                NextLeagueZone = 1;
            }
        }  
        else
        {
            GameSession.ActiveZoneTemplate = GameSession.RaceSettingOverride.ZoneTemplate;
        }
        
        GameSession.Player.MissionTags.AddTag(GameSession.ActiveZoneTemplate.missionTag);

        // All zone changes, including the random ones, reach ZoneChanged through this listener.
        OnZoneChanged.AddListener(ZoneChanged);

        GameSession.OnVehicleCreated.AddListener(OnVehicleCreated);
	}

    void OnVehicleCreated(VehicleModel vehicle)
    {
        // A vehicle whose template has a forced zone switches to that zone while it exists and
        // restores PrevZoneTemplate when it is destroyed.
        if (vehicle.Template.forcedZoneChange != null)
        {
            vehicle.OnDestroyed.AddListener(OnPortalVehicleDestroyed);
            OnZoneChanged.Fire(vehicle.Template.forcedZoneChange, ZoneNotifyTypes.Vehicle);
        }
    }

    void OnPortalVehicleDestroyed(VehicleModel model)
    {
        // This fires the zone held in PrevZoneTemplate at destruction time, so any zone change
        // made while the vehicle was alive changes where the road returns to.
        OnZoneChanged.Fire(PrevZoneTemplate, ZoneNotifyTypes.Vehicle);
    }

    void ZoneChanged(ZoneTemplate zone, ZoneNotifyTypes notify)
    {
        if (zone == null)
        {
            zoneChangeZones = GameConfigHandler.Instance.Data.ZoneDatabase;

            // A null zone asks for a random one: non-special and different from the current zone.
            zone = ArrayRandom.SelectWeighted(zoneChangeZones.Length, i => zoneChangeZones[i].weighting,
                                                                          i => zoneChangeZones[i],
                                                                          a => !a.specialZone && !a.Equals(GameSession.ActiveZoneTemplate));
        }

        //removes prev template's mission tag; adds new template's mission tag
        PrevZoneTemplate = GameSession.ActiveZoneTemplate;
        GameSession.Player.MissionTags.RemoveTag(GameSession.ActiveZoneTemplate.missionTag);
        Logger.LogCh("Game", "Zone change from", GameSession.ActiveZoneTemplate != null ? GameSession.ActiveZoneTemplate.id : "NULL", "to", zone != null ? zone.id : "NULL");
        GameSession.ActiveZoneTemplate = zone;
        GameSession.Player.MissionTags.AddTag(GameSession.ActiveZoneTemplate.missionTag);

        // The chunk counter resets so the new zone starts with its start chunk, and the pending
        // flag marks that chunk as the boundary.
        ZoneChunkCount = 0;
        PendingZoneChange = true;
    }

	static public void DebugZoneChange(int delta)
	{
	

	}

    [ThreadStatic] private static ZoneTemplate[] zoneChangeZones;

    float SpeedOverride = 0;

	private readonly Func<int, float> selectChunkGetWeighting;
	private readonly Func<int, RoadChunkTemplate> selectChunkGetItem;
	private readonly Func<int, float> selectOverlayGetWeighting;
	private readonly Func<int, RoadChunkTemplate> selectOverlayGetItem;

    /// <summary>
    /// The method groups are turned into delegates once here, so the per-tick weighted selections
    /// reuse them instead of converting them on every call.
    /// </summary>
    public WorldBuilderStrategy()
    {
        selectChunkGetWeighting = SelectChunkGetWeighting;
        selectChunkGetItem = SelectChunkGetItem;
        selectOverlayGetWeighting = SelectOverlayGetWeighting;
        selectOverlayGetItem = SelectOverlayGetItem;
    }

	void MoveRoadChunks(float deltaTime)
	{
		// With an inactive vehicle the road still scrolls: SpeedOverride × deltaTime is 1600 / 10
		// = 160 units per tick whatever the frame time, e.g. deltaTime 0.02 gives SpeedOverride
		// 8000. With an active vehicle it is 0, so Mathf.Max only clamps a negative speed to zero.
		SpeedOverride = GameSession.ActiveVehicle.IsActive ? 0 : 1600 / deltaTime / 10;

		// The difficulty modifier is ignored while the session is starting.
		float scaler = GameSession.State == GameSessionModel.GameState.Starting ? 1f : GameSession.FinalDifficultyModifier;

        float movement = Mathf.Max(SpeedOverride, GameSession.ActiveVehicle.FinalMoveSpeed * scaler) * deltaTime;

        for (int i = 0; i < GameSession.RoadChunks.Count; i++)
        {
            RoadChunkModel model = GameSession.RoadChunks[i];

            model.Runner.Distance -= movement;

            // This fires on every tick while the chunk's distance stays below zero, not only on
            // the tick it crosses.
            if( model.Runner.Distance < 0 )
            {
                OnRoadChunkPassed.Fire(model);
            }
           
        }

        for (int i = 0; i < GameSession.RoadOverlays.Count; i++)
        {
            RoadChunkModel model = GameSession.RoadOverlays[i];

            model.Runner.Distance -= movement;
        }
    }

    void CleanupOldRoadChunks()
    {
        for (int i = GameSession.RoadChunks.Count - 1; i >= 0; i--)
        {
            RoadChunkModel model = GameSession.RoadChunks[i];

            // The condition reduces to Distance < -1.5 × length; a 400-long chunk is removed once
            // its Distance drops below -600. The loop runs backwards so removing an entry leaves
            // the unvisited indices in place.
            if (model.Runner.Distance + model.Template.length < - model.Template.length * 0.5f)
            {
                GameSession.DestroyRoadChunkModel(model);
            }
        }

        for (int i = GameSession.RoadOverlays.Count - 1; i >= 0; i--)
        {
            RoadChunkModel model = GameSession.RoadOverlays[i];

            if (model.Runner.Distance + model.Template.length < -model.Template.length * 0.5f)
            {
                GameSession.DestroyRoadOverlayModel(model);
            }
        }
    }

    void SpawnNewRoadChunks()
    {
        float distance = 0;

        if (GameSession.RoadChunks.Count > 0)
        {
            RoadChunkModel model = GameSession.RoadChunks[GameSession.RoadChunks.Count - 1];
            // Spawning continues from the far end of the newest chunk, or from 0 when the list is
            // empty.
            distance = model.Runner.Distance + model.Template.length;
        }

        // Fills up to 1.2 screen heights (1920) ahead. Chunk lengths must be positive or this loop
        // never ends.
        while (distance <= GameConstants.VirtualScreenHeight * 1.2f)
        {

			RoadChunkTemplate template = null;
			if (ZoneChunkCount == 0 && GameSession.ActiveZoneTemplate.startChunk != null)
			{
				template = GameSession.ActiveZoneTemplate.startChunk;
			}
			else
			{
				template = ArrayRandom.SelectWeighted(GameSession.ActiveZoneTemplate.chunks.Length, selectChunkGetWeighting, selectChunkGetItem, null);
			}

            // At a zone boundary the previous zone's end chunk is recorded as the last template
            // just before the new chunk is created.
            if (PendingZoneChange && PrevZoneTemplate.endChunk != null)
            {
				GameSession.LastRoadChunkTemplate = PrevZoneTemplate.endChunk;
            }

			// Only the first chunk of the loop gets the pending flag, because it is cleared at the
			// end of each pass.
			RoadChunkModel model = GameSession.CreateRoadChunkModel(GameSession.ActiveZoneTemplate, template, distance, PendingZoneChange);
			GameSession.LastRoadChunkTemplate = template;

			ZoneChunkCount++;

			distance += model.Template.length;
			PendingZoneChange = false;
		}
    }

	RoadChunkTemplate SelectChunkGetItem(int i)
	{ 
		return GameSession.ActiveZoneTemplate.chunks[i];
	}
	float SelectChunkGetWeighting(int i)
	{
		return GameSession.ActiveZoneTemplate.chunks[i].weighting;
	}

    void SpawnNewRoadOverlays()
    {
        // Zones without overlays spawn none; the existing overlays still scroll and are cleaned
        // up.
        if (GameSession.ActiveZoneTemplate.overlays == null || GameSession.ActiveZoneTemplate.overlays.Length == 0)
        {
            return;
        }

        float distance = 0;

        if (GameSession.RoadOverlays.Count > 0)
        {
            RoadChunkModel model = GameSession.RoadOverlays[GameSession.RoadOverlays.Count - 1];
            distance = model.Runner.Distance + model.Template.length;
        }
        
        // Overlays only fill to one screen height plus 160 (1760), and they have no start or end
        // chunk.
        while (distance <= GameConstants.VirtualScreenHeight + 160)
        {
            RoadChunkTemplate template = ArrayRandom.SelectWeighted(GameSession.ActiveZoneTemplate.overlays.Length, selectOverlayGetWeighting, selectOverlayGetItem, null);
            RoadChunkModel model = GameSession.CreateRoadOverlayModel(template, distance);
            distance += model.Template.length;
        }
    }

	RoadChunkTemplate SelectOverlayGetItem(int i)
	{ 
		return GameSession.ActiveZoneTemplate.overlays[i];
	}
	float SelectOverlayGetWeighting(int i)
	{
		return GameSession.ActiveZoneTemplate.overlays[i].weighting;
	}

	public void Tick(float deltaTime)
	{
        // The zone check runs first so a change on this tick already picks this tick's new chunks.
        // Cleanup runs before spawning, so the gap ahead is measured from whichever chunks remain.
        CheckZoneTraveller();
        MoveRoadChunks(deltaTime);
        CleanupOldRoadChunks();
        SpawnNewRoadChunks();
        SpawnNewRoadOverlays();
    }

    void CheckZoneTraveller()
    {
        int current = Mathf.FloorToInt(GameSession.NextZoneTraveller);
		// In a special zone LastZoneTraveller is not updated, so a rise that happens there still
		// triggers a change after returning. For example, if the value goes from 1.9 to 2.1 during
		// a special zone, the change fires on the first tick back in a normal zone.
		if (GameSession.ActiveZoneTemplate.specialZone == false)
		{
            if (current > LastZoneTraveller)
            {
                if (GameSession.LeagueRoom.Zones == null || GameSession.LeagueRoom.Zones.Length == 0)
                {
                    OnZoneChanged.Fire(null, ZoneNotifyTypes.Difficulty);
                }
                else
                {
                    // Once every league zone has been used, further rises change nothing.
                    if (NextLeagueZone < GameSession.LeagueRoom.Zones.Length)
                    {
                        ZoneTemplate template = GameSession.LeagueRoom.Zones[NextLeagueZone];
                        NextLeagueZone++;
                        OnZoneChanged.Fire(template, ZoneNotifyTypes.Difficulty);
                    }
                }
            }

            LastZoneTraveller = current;
        }
	}

	/// <summary>
	/// Index into the league room's zone list; Init sets it to 1 when the first league zone is
	/// used.
	/// </summary>
	int NextLeagueZone = 0;
}
