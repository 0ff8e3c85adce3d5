/*
 * Tick is meant to run every frame, and Init must run before it because Tick reads the session and
 * coroutine runner that Init stores. Tick does nothing unless the session is Playing. It removes
 * obstacles that have scrolled past, handles bosses, and stops there while a boss is on the road;
 * otherwise it handles rivals, obstacle sequences and traffic, in that order. Each spawn kind
 * waits for a distance threshold kept in a field and moved forward after every attempt.
 * OnRivalChanged only queues rivals or flags the league boss; Tick spawns them later. Delayed
 * items run as coroutines that check the state again before spawning.
 */
using System.Collections;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pelvotro.pangolin.Util;
using UnityEngine;

/// <summary>
/// Puts the AI on the road as the race goes on: traffic from the zone's fauna, the zone's obstacle sequences, the
/// league rivals the player overtakes (as rival vehicles), and bosses (the zone's, when the distance to the next
/// boss is driven, and the league boss once the player's score passes the boss's).
/// </summary>
public class AIVehicleSpawnStrategy : IAIVehicleSpawnStrategy
{
	/// <summary>
	/// Fired after a rival vehicle is spawned, with the lane index it was given (not a world
	/// position) and the league entry it represents.
	/// </summary>
	public readonly Command<int, LeagueRoomEntryModel> OnRivalSpawned = new Command<int, LeagueRoomEntryModel>();

	private GameSessionModel GameSession;
	private IPangolinCoroutineRunner CoroutineRunner;

	/// <summary>
	/// Distances below are compared with DistanceTravelled; NextVehicleDistance and
	/// NextRivalDistance start at 0, so traffic and a queued rival can appear on the first playing
	/// tick.
	/// </summary>
	private float NextVehicleDistance;
	/// <summary>
	/// -1 marks the value as unset; the first tick with fauna replaces it with the current distance
	/// plus the zone's InitialNoObstacleInterval.
	/// </summary>
	private float NextObstacleDistance = -1f;
	private float NextRivalDistance;
	/// <summary>
	/// Traffic is held back until this distance after an obstacle sequence that asks for a clear
	/// road.
	/// </summary>
	private float VehicleSpawningResumeDistance;
	/// <summary>
	/// Set by OnRivalChanged when the boss entry is overtaken, and cleared by CheckBossSpawn when
	/// it spawns the league boss.
	/// </summary>
	private bool LeagueBossPending;

	private readonly Queue<LeagueRoomEntryModel> PendingRivals = new Queue<LeagueRoomEntryModel>();
	/// <summary>
	/// Each league entry is handled once per race, so overtaking the same entry again does not
	/// queue a second rival.
	/// </summary>
	private readonly List<LeagueRoomEntryModel> RivalsSeen = new List<LeagueRoomEntryModel>();

	public void Init(GameSessionModel gameSession, IPangolinCoroutineRunner coroutineRunner)
	{
		GameSession = gameSession;
		CoroutineRunner = coroutineRunner;

		GameSession.RivalTracking.RivalChanged.AddListener(OnRivalChanged);
	}

	public void Tick(float deltaTime)
	{
		if (GameSession.State != GameSessionModel.GameState.Playing)
		{
			return;
		}

		CleanupObstacles();

		ZoneFaunaTemplate fauna = GameSession.ActiveZoneFauna;
		if (fauna == null)
		{
			return;
		}

		float distance = GameSession.DistanceTravelled;
		if (NextObstacleDistance < 0)
		{
			NextObstacleDistance = distance + fauna.InitialNoObstacleInterval;
		}

		// CheckBossSpawn may spawn a boss on this very tick, in which case the return below skips
		// everything else at once.
		CheckBossSpawn(fauna);
		if (GameSession.BossVehicle != null)
		{
			return;
		}

		// Rivals, obstacles and traffic are only considered while no boss is on the road; obstacle
		// cleanup above still runs.
		CheckRivalSpawn(fauna, distance);

		if (distance >= NextObstacleDistance)
		{
			SpawnObstacleSequence(fauna, distance);
		}

		// Both gates must pass, so an obstacle sequence can delay traffic beyond its usual
		// interval.
		if (distance >= NextVehicleDistance && distance >= VehicleSpawningResumeDistance)
		{
			SpawnTraffic(fauna, distance);
		}
	}

	private void SpawnTraffic(ZoneFaunaTemplate fauna, float distance)
	{
		// For example, level 2 plus NextZoneTraveller 0.7 floors to 2: templates of level 1.5 or
		// lower always qualify, and higher ones only up to level 2.
		float travellerLevel = Mathf.Floor(GameSession.PlayerVehicle.Template.level + GameSession.NextZoneTraveller);
		VehicleTemplate[] enemies = fauna.Enemies;
		// Weight is weighting plus weightingScalingFactor times VehicleWeightingScale; only
		// templates that pass the distance, level and both spawn-restriction checks take part.
		VehicleTemplate template = ArrayRandom.SelectWeighted(enemies.Length,
			i => enemies[i].weighting + enemies[i].weightingScalingFactor * GameSession.VehicleWeightingScale,
			i => enemies[i],
			t => t.minDistance <= distance && (t.level <= 1.5f || t.level <= travellerLevel)
				&& GameSession.CheckSpawnRestrictionLoadTime(t.spawnRestriction) && GameSession.CheckSpawnRestrictionRuntime(t.spawnRestriction));

		// The next interval is rolled before the null check, so a tick with no eligible template
		// still waits a full interval.
		NextVehicleDistance = distance + Random.Range(fauna.MinVehicleSpawnInterval, fauna.MaxVehicleSpawnInterval);
		if (template == null)
		{
			return;
		}

		// A lane index, not a position; a lane restriction is rounded to the nearest whole lane.
		int lane = template.hasLaneRestriction ? Mathf.RoundToInt(template.laneRestriction) : RandomLane();
		SpawnVehicle(template, lane * GameConstants.LaneWidth, null);
		// The template's own delay adds extra space behind this vehicle.
		NextVehicleDistance += template.nextSpawnDelay;
	}

	private VehicleModel SpawnVehicle(VehicleTemplate template, float position, LeagueRoomPlayerInfoTO rivalPlayerInfo)
	{
		VehicleModel vehicle = GameSession.CreateVehicleModel(template, null, Teams.Enemy, new BaseVehicleController(), false, false, rivalPlayerInfo);
		vehicle.Runner.Position = position;
		// Starts one vehicle length beyond VirtualScreenHeight; cleanup uses the mirror rule of
		// minus its size.
		vehicle.Runner.Distance = GameConstants.VirtualScreenHeight + template.worldSize;
		return vehicle;
	}

	private static int RandomLane()
	{
		// The int overload excludes its upper bound, so with NumLanes 5 the result lies in -2 to
		// 2.
		return Random.Range(-GameConstants.NumLanes / 2, GameConstants.NumLanes / 2 + 1);
	}

	#region Obstacles

	private void SpawnObstacleSequence(ZoneFaunaTemplate fauna, float distance)
	{
		ObstacleSequenceTemplate[] sequences = fauna.Obstacles;
		ObstacleSequenceTemplate sequence = ArrayRandom.SelectWeighted(sequences.Length, i => sequences[i].weighting, i => sequences[i], s => s.minDistance <= distance);

		// As with traffic, the base interval is set before the null check.
		NextObstacleDistance = distance + fauna.ObstacleSpawnInterval;
		if (sequence == null)
		{
			return;
		}

		// A chosen sequence adds its own random cooldown and pauses traffic for
		// disableVehicleSpawningDistance.
		NextObstacleDistance += Random.Range(sequence.minSpawnCooldownDistance, sequence.maxSpawnCooldownDistance);
		VehicleSpawningResumeDistance = distance + sequence.disableVehicleSpawningDistance;
		SpawnSequence(sequence);
	}

	private void SpawnSequence(ObstacleSequenceTemplate sequence)
	{
		// Rolled once per sequence so every item mirrors the same way.
		bool flipped = sequence.flippable && Random.value < 0.5f;
		foreach (ObstacleSequenceItem item in sequence.obstacles)
		{
			// timeDelay is in seconds; items without a delay spawn on this tick.
			if (item.timeDelay > 0)
			{
				CoroutineRunner.StartCoroutine(SpawnSequenceItemDelayed(item, flipped));
			}
			else
			{
				SpawnSequenceItem(item, flipped);
			}
		}
	}

	private IEnumerator SpawnSequenceItemDelayed(ObstacleSequenceItem item, bool flipped)
	{
		yield return new WaitForSeconds(item.timeDelay);
		// The race may have ended during the wait.
		if (GameSession.State == GameSessionModel.GameState.Playing)
		{
			SpawnSequenceItem(item, flipped);
		}
	}

	private void SpawnSequenceItem(ObstacleSequenceItem item, bool flipped)
	{
		float position;
		switch (item.spawnPositionType)
		{
			case ObstacleSpawnType.PlayerPosition:
				position = GameSession.ActiveVehicle.Runner.Position;
				break;
			case ObstacleSpawnType.RandomPosition:
				// Spans the road from RoadStart to its mirror value.
				position = Random.Range(GameConstants.RoadStart, -GameConstants.RoadStart);
				break;
			default:
				// Flipping negates the lane, mirroring the sequence about the centre.
				position = (flipped ? -item.spawnLane : item.spawnLane) * GameConstants.LaneWidth;
				break;
		}
		if (item.clampToLane)
		{
			// For example, 1.4 lane widths rounds to lane 1.
			position = Mathf.Round(position / GameConstants.LaneWidth) * GameConstants.LaneWidth;
		}

		if (item.template != null)
		{
			// The obstacle starts at the template's startDistance plus the item's distanceDelay.
			GameSession.CreateObstacleModel(item.template, position, item.template.startDistance + item.distanceDelay, flipped, item.followPlayerSpeed);
		}
		else if (item.vehicle != null)
		{
			// The vehicle is pushed further up the road by distanceDelay after its usual starting
			// distance.
			SpawnVehicle(item.vehicle, position, null).Runner.Distance += item.distanceDelay;
		}
	}

	private void CleanupObstacles()
	{
		// Walking from the end keeps the indices still to visit valid should destroying an
		// obstacle remove it from the list.
		for (int i = GameSession.Obstacles.Count - 1; i >= 0; i--)
		{
			ObstacleModel obstacle = GameSession.Obstacles[i];
			// Destroyed once it is a full length past the zero point.
			if (obstacle.Runner.Distance < -obstacle.Definition.worldSize)
			{
				GameSession.DestroyObstacleModel(obstacle);
			}
		}
	}

	#endregion

	#region Rivals and bosses

	private void OnRivalChanged(RivalTracker tracker, bool newHighscore)
	{
		LeagueRoomEntryModel beaten = tracker.LastRival;
		// The player's own entry and entries already handled are ignored.
		if (beaten == null || beaten == tracker.PlayerLeagueEntry || RivalsSeen.Contains(beaten))
		{
			return;
		}
		RivalsSeen.Add(beaten);

		if (beaten.Clide == GameSessionModel.BossClide)
		{
			// The league boss is armed only when the room has a boss vehicle and bosses are on;
			// null Settings count as enabled.
			LeagueBossPending = GameSession.LeagueRoom != null && GameSession.LeagueRoom.BossVehicle != null && (GameSession.Settings == null || GameSession.Settings.BossesEnabled);
		}
		else if (FeatureFlags.Rivals)
		{
			PendingRivals.Enqueue(beaten);
		}
	}

	private void CheckRivalSpawn(ZoneFaunaTemplate fauna, float distance)
	{
		if (PendingRivals.Count == 0 || distance < NextRivalDistance)
		{
			return;
		}

		// Falls back to the global rival database when the zone lists no rivals.
		VehicleTemplate[] rivals = fauna.Rivals.Length > 0 ? fauna.Rivals : GameConfigHandler.Instance.Data.RivalVehicleDatabase;
		VehicleTemplate template = ArrayRandom.SelectWeighted(rivals, t => t.weighting);
		if (template == null)
		{
			// With no template every queued rival is dropped, not retried on later ticks.
			PendingRivals.Clear();
			return;
		}

		LeagueRoomEntryModel rival = PendingRivals.Dequeue();
		int lane = RandomLane();
		// A fresh info object is passed when the entry has none, so the rival argument is never
		// null.
		SpawnVehicle(template, lane * GameConstants.LaneWidth, rival.PlayerInfo ?? new LeagueRoomPlayerInfoTO());
		// Keeps at least RivalSpawnMinDistance between rivals.
		NextRivalDistance = distance + GameConfigHandler.Instance.BalanceConstants.RivalSpawnMinDistance;

		OnRivalSpawned.Fire(lane, rival);
	}

	private void CheckBossSpawn(ZoneFaunaTemplate fauna)
	{
		if (GameSession.BossVehicle != null)
		{
			return;
		}

		// The league boss comes first and skips the zone's feature flag, settings and distance
		// checks.
		if (LeagueBossPending)
		{
			LeagueBossPending = false;
			SpawnBoss(GameSession.LeagueRoom.BossVehicle, true);
			return;
		}

		bool bossesEnabled = FeatureFlags.Bosses && (GameSession.Settings == null || GameSession.Settings.BossesEnabled);
		// DistanceToBoss holds the distance at which the next zone boss is due: with 5000 stored,
		// the boss spawns once DistanceTravelled exceeds 5000.
		if (!bossesEnabled || fauna.Bosses.Length == 0 || GameSession.Player.Stats.Get(StatType.DistanceToBoss) >= GameSession.DistanceTravelled)
		{
			return;
		}

		VehicleTemplate boss = ArrayRandom.SelectWeighted(fauna.Bosses, t => t.weighting);
		if (boss != null)
		{
			SpawnBoss(boss, false);
		}

		BalanceConstants constants = GameConfigHandler.Instance.BalanceConstants;
		// The interval is added even when no boss was picked, so, for example, 5000 plus a roll of
		// 3000 sets the next boss for 8000.
		GameSession.Player.Stats.Add(StatType.DistanceToBoss, (long)Random.Range((float)constants.BossMinSpawnInterval, (float)constants.BossMaxSpawnInterval));
	}

	private void SpawnBoss(VehicleTemplate template, bool leaguePromotionBoss)
	{
		// Bosses start at position 0 and just beyond the screen top.
		VehicleModel boss = GameSession.SpawnBoss(template, 0f, GameConstants.VirtualScreenHeight + template.worldSize, leaguePromotionBoss);
		if (template.moveSequence != null)
		{
			foreach (BossObstacleItem item in template.moveSequence.obstacles)
			{
				// Each item gets its own coroutine, so all delays count from the boss spawn at the
				// same time.
				CoroutineRunner.StartCoroutine(SpawnBossObstacles(boss, item));
			}
		}
	}

	private IEnumerator SpawnBossObstacles(VehicleModel boss, BossObstacleItem item)
	{
		yield return new WaitForSeconds(item.delay);
		// Skipped if this boss is no longer the current one or the race stopped.
		if (boss == GameSession.BossVehicle && GameSession.State == GameSessionModel.GameState.Playing && item.obstacleSequence != null)
		{
			SpawnSequence(item.obstacleSequence);
		}
	}

	#endregion
}
