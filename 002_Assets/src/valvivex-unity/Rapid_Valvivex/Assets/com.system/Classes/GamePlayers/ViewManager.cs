/*
 * Turns game-session model events into pooled views and drives them each frame. Init must run
 * first: it stores the session, creates the pool object, prewarms it from config and the player
 * profile, and only then subscribes to the created and destroyed events. A created event builds a
 * view from the shared pool through that kind's MakeView and appends it to a per-kind list. A
 * destroyed event finds the view whose Model is the same object, may explode it, releases it and
 * drops it from the list. Tick forwards deltaTime to every listed view, and Cleanup unsubscribes
 * from the same session.
 */
using System;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pelvotro.utils;
using UnityEngine;

public class ViewManager : MonoBehaviour, ITickable
{
    /// <summary>
    /// Set by Init and null until then, which OnDestroy uses to tell whether listeners were ever
    /// added.
    /// </summary>
    private GameSessionModel GameSessionModel;
    private GameObjectPool Pool;

    /// <summary>
    /// One list per kind of view; handlers append on create and remove on destroy, matching entries
    /// by their Model reference.
    /// </summary>
    List<VehicleView> Vehicles = new List<VehicleView>();
    List<DroneView> Drones = new List<DroneView>();
    List<RoadChunkView> RoadChunks = new List<RoadChunkView>();
    List<BulletView> Bullets = new List<BulletView>();
    List<PickupView> Pickups = new List<PickupView>();
    List<ObstacleView> Obstacles = new List<ObstacleView>();
    List<ForeshadowView> Foreshadows = new List<ForeshadowView>();

    public void Init(GameSessionModel gameSessionModel)
    {
        GameSessionModel = gameSessionModel;

        // The pool object must exist before the prewarm calls below, since they all fill it
        // through PrePool.
        GameObject gameObj = new GameObject("Pool", typeof(GameObjectPool));
        Pool = gameObj.GetComponent<GameObjectPool>();
        Pool.transform.localPosition = new Vector3(-5000, 0, 0);

        // Debug mode is switched off only around prewarming and left on for the rest of the
        // session.
        GameObjectPool.SetIsDebug(false);
        PrewarmDynamicPool();
        PrewarmPool("PoolPrewarmers/EffectsPrewarm", Pool);
        PrewarmPool("PoolPrewarmers/ProjectilesPrewarm", Pool);
        PrewarmPool("PoolPrewarmers/HudOverlayPrewarm", Pool);
        GameObjectPool.SetIsDebug(true);

        GameSessionModel.OnRoadChunkCreated.AddListener(OnRoadChunkCreated);
        GameSessionModel.OnRoadChunkDestroyed.AddListener(OnRoadChunkDestroyed);
        // Overlay events share the road-chunk handlers, so overlay views live in the RoadChunks
        // list and tick with the chunks.
        GameSessionModel.OnRoadOverlayCreated.AddListener(OnRoadChunkCreated);
        GameSessionModel.OnRoadOverlayDestroyed.AddListener(OnRoadChunkDestroyed);

        GameSessionModel.OnVehicleCreated.AddListener(OnVehicleCreated);
        GameSessionModel.OnVehicleDestroyed.AddListener(OnVehicleDestroyed);
        GameSessionModel.OnDroneCreated.AddListener(OnDroneCreated);
        GameSessionModel.OnDroneDestroyed.AddListener(OnDroneDestroyed);
        GameSessionModel.OnProjectileCreated.AddListener(OnProjectileCreated);
        GameSessionModel.OnProjectileDestroyed.AddListener(OnProjectileDestroyed);

        GameSessionModel.OnPickupCreated.AddListener(OnPickupCreated);
        GameSessionModel.OnPickupDestroyed.AddListener(OnPickupDestroyed);

        GameSessionModel.OnObstacleCreated.AddListener(OnObstacleCreated);
        GameSessionModel.OnObstacleDestroyed.AddListener(OnObstacleDestroyed);
    }

    void OnDestroy()
    {
        // Cleanup reads GameSessionModel, so it is skipped when Init never ran.
        if (GameSessionModel != null)
        {
            Cleanup();
        }
    }

    /// <summary>
    /// Loads and pools assets for content the current player can meet: league zones plus every
    /// special zone, the current garage vehicle, level-filtered NPC vehicles, bosses, owned
    /// transformation vehicles, rivals, pickups, weapons and obstacles. Buff effects, drones and
    /// projectile prefabs are only loaded into ResourceCache and not pooled.
    /// </summary>
    void PrewarmDynamicPool()
    {
        PlayerProfile profile = App.Instance.Profile;

        LeagueRoomTemplate league = GameConfigHandler.Instance.GetLeagueRoom(profile.LeagueTier);
        // With no league for the profile's tier, no zones are prewarmed and the league boss step
        // further down is skipped too.
        if (league != null)
        {
            foreach (ZoneTemplate zone in league.Zones)
            {
                PrewarmZone(zone);
            }
            // A special zone that is also in the league is passed to PrewarmZone a second time.
            foreach (ZoneTemplate zone in GameConfigHandler.Instance.Data.ZoneDatabase)
            {
                if ( zone.specialZone )
                {
                    PrewarmZone(zone);
                }
            }

        }

        VehicleProfileTO profileVehicle = App.Instance.Profile.Garage.CurrentVehicle;
        // Stays null when the garage has no current vehicle or its template is not found, which
        // turns off the NPC level filter below.
        VehicleTemplate vehicleTemplate = null;
        if (profileVehicle != null)
        {

            vehicleTemplate = GameConfigHandler.Instance.GetVehicleById(profileVehicle.Template);
            if (vehicleTemplate != null)
            {
                if (!string.IsNullOrEmpty(vehicleTemplate.specular))
                {
                    ResourceCache.Load<Texture2D>(vehicleTemplate.specular);
                }
                if (!string.IsNullOrEmpty(vehicleTemplate.explosionPrefab))
                {
                    ResourceCache.Load<GameObject>(vehicleTemplate.explosionPrefab);
                }
                VehicleView prefab = ResourceCache.Load<VehicleView>(vehicleTemplate.prefab);
                if(prefab != null)
                {
                    Pool.PrePool(prefab.gameObject, 1);
                }
                ArmorView prefabArmor = ResourceCache.Load<ArmorView>(vehicleTemplate.armorPrefab);
                if(prefabArmor != null)
                {
                    Pool.PrePool(prefabArmor.gameObject, 1);
                }
            }
        }
        foreach(VehicleTemplate configTemplate in GameConfigHandler.Instance.Data.NpcVehicleDatabase)
        {
            // && binds tighter than ||, so an NPC template is skipped when its level is above 1.5
            // and below the player's level minus 0.5, or above the player's level plus 3.5. For
            // player level 5: NPC level 1 is kept, 4 is skipped, 5 and 8 are kept, 9 is skipped.
            if( vehicleTemplate != null && (configTemplate.level > 1.5f && configTemplate.level < vehicleTemplate.level-0.5f || configTemplate.level > vehicleTemplate.level+3.5f))
            {
                continue;
            }
            ResourceCache.Load<GameObject>(configTemplate.explosionPrefab);
            VehicleView prefab = ResourceCache.Load<VehicleView>(configTemplate.prefab);
            if(prefab != null)
            {
                // Fifteen instances per NPC prefab, against one for the player's own vehicle and
                // for each boss.
                Pool.PrePool(prefab.gameObject, 15);
            }
        }
        foreach(VehicleTemplate configTemplate in GameConfigHandler.Instance.Data.BossVehicleDatabase)
        {
            VehicleView prefab = ResourceCache.Load<VehicleView>(configTemplate.prefab);
            if(prefab != null)
            {
                Pool.PrePool(prefab.gameObject, 1);
            }
        }
        // The league's own boss vehicle gets one more pooled instance, on top of the boss database
        // loop above.
        if(league != null && league.BossVehicle != null) {
            VehicleView prefab = ResourceCache.Load<VehicleView>(league.BossVehicle.prefab);
            if(prefab != null)
            {
                Pool.PrePool(prefab.gameObject, 1);
            }
        }
        foreach (VehicleTemplate configTemplate in GameConfigHandler.Instance.Data.TransformationVehicleDatabase)
        {
            // A transformation vehicle is pooled only when the garage returns a profile entry for
            // its template.
            VehicleProfileTO transformationProfile = profile.Garage.GetVehicleTO(configTemplate);
            if (transformationProfile == null)
            {
                continue;
            }

            VehicleView prefab = ResourceCache.Load<VehicleView>(configTemplate.prefab);
            if (prefab != null)
            {
                Pool.PrePool(prefab.gameObject, 1);
            }
        }
        foreach (VehicleTemplate configTemplate in GameConfigHandler.Instance.Data.RivalVehicleDatabase)
        {

            VehicleView prefab = ResourceCache.Load<VehicleView>(configTemplate.prefab);
            if (prefab != null)
            {
                // Rivals get five instances each, whatever the player's garage holds.
                Pool.PrePool(prefab.gameObject, 5);
            }
        }
        foreach(PickupTemplate configTemplate in GameConfigHandler.Instance.Data.PickupDatabase)
        {
            GameObject prefab = ResourceCache.Load<GameObject>(configTemplate.prefab);
            if(prefab != null)
            {
                Pool.PrePool(prefab, 5);
            }
            // Each pickup pools both its regular and its boosted prefab, five apiece.
            prefab = ResourceCache.Load<GameObject>(configTemplate.boostedPrefab);
            if(prefab != null)
            {
                Pool.PrePool(prefab, 5);
            }
        }
        foreach(BuffTemplate configTemplate in GameConfigHandler.Instance.Data.BuffDatabase)
        {
            if (!String.IsNullOrEmpty(configTemplate.effect))
            {
                ResourceCache.Load<GameObject>(configTemplate.effect);
            }
        }
        foreach(DroneTemplate configTemplate in GameConfigHandler.Instance.Data.DroneDatabase)
        {
            if (!String.IsNullOrEmpty(configTemplate.prefab))
            {
                ResourceCache.Load<GameObject>(configTemplate.prefab);
            }
            if (!String.IsNullOrEmpty(configTemplate.explosionPrefab))
            {
                ResourceCache.Load<GameObject>(configTemplate.explosionPrefab);
            }
            foreach (ColorTemplate colorTemplate in configTemplate.colors)
            {
                if (!String.IsNullOrEmpty(colorTemplate.Specular))
                {
                    ResourceCache.Load<Texture2D>(colorTemplate.Specular);
                }
            }
        }
        foreach(WeaponTemplate configTemplate in GameConfigHandler.Instance.Data.WeaponDatabase)
        {
            GameObject prefab = ResourceCache.Load<GameObject>(configTemplate.prefab);
            if(prefab != null)
            {
                Pool.PrePool(prefab, 5);
            }

            if(configTemplate != null && configTemplate.projectile != null)
            {
                GameObject bulletPrefab = ResourceCache.Load<GameObject>(configTemplate.projectile.prefab);
            }
        }
        foreach(ObstacleTemplate configTemplate in GameConfigHandler.Instance.Data.ObstacleDatabase)
        {
            if (!String.IsNullOrEmpty(configTemplate.prefab))
            {
                GameObject prefab = ResourceCache.Load<GameObject>(configTemplate.prefab);
                if (prefab != null)
                {
                    Pool.PrePool(prefab, 10);
                }
            }
            // An obstacle prefab and its foreshadow prefab are pooled independently, ten each,
            // matching OnObstacleCreated, which makes both views for one obstacle.
            if (!String.IsNullOrEmpty(configTemplate.foreshadowPrefab))
            {
                GameObject foreshadowPrefab = ResourceCache.Load<GameObject>(configTemplate.foreshadowPrefab);
                if (foreshadowPrefab != null)
                {
                    Pool.PrePool(foreshadowPrefab, 10);
                }
            }
        }

        LoadCacheMisses();
        
    }

    /// <summary>
    /// Loads fixed UI and effect prefab paths into ResourceCache without adding them to the pool.
    /// </summary>
    static void LoadCacheMisses()
    {
        //bosses
        ResourceCache.Load<pelvotro.unityui.SAUIWorldTracker>("UIPrefabs/HealthBarPrefabBoss");

        //a rare, unusual vehicle
        ResourceCache.Load<pelvotro.unityui.SAUIWorldTracker>("UIPrefabs/HealthBarPrefab");

        //player abberation score display
        ResourceCache.Load<WorldTrackingUI>("UIPrefabs/ScorePrefab");

        //something funy with death effects where they are being delay loaded from asset bundls
        ResourceCache.Load<GameObject>("Sprites/Impacts/Impact");

    }

    /// <summary>
    /// Pools five instances each of a zone's optional start, end and transition chunks and of every
    /// regular chunk and overlay prefab; prefabs that fail to load are skipped.
    /// </summary>
    void PrewarmZone(ZoneTemplate zone)
    {
        if(zone.startChunk != null)
        {
            GameObject prefab = ResourceCache.Load<GameObject>(zone.startChunk.prefab);
            if(prefab != null)
            {
                Pool.PrePool(prefab, 5);
            }
        }
        if(zone.endChunk != null)
        {
            GameObject prefab = ResourceCache.Load<GameObject>(zone.endChunk.prefab);
            if(prefab != null)
            {
                Pool.PrePool(prefab, 5);
            }
        }
        if(zone.transitionChunk != null)
        {
            GameObject prefab = ResourceCache.Load<GameObject>(zone.transitionChunk.prefab);
            if(prefab != null)
            {
                Pool.PrePool(prefab, 5);
            }
        }
        foreach (RoadChunkTemplate chunk in zone.chunks)
        {
            GameObject prefab = ResourceCache.Load<GameObject>(chunk.prefab);
            if(prefab != null)
            {
                Pool.PrePool(prefab, 5);
            }
        }
        foreach (RoadChunkTemplate chunk in zone.overlays)
        {
            GameObject prefab = ResourceCache.Load<GameObject>(chunk.prefab);
            if(prefab != null)
            {
                Pool.PrePool(prefab, 5);
            }
        }
    }

    void PrewarmPool(string path, GameObjectPool pool)
    {
        // A missing prewarmer asset leaves the pool unchanged; otherwise the prewarmer is handed
        // the pool through Prewarm.
        PoolPrewarmer prefab = ResourceCache.Load<PoolPrewarmer>(path);

        if( prefab != null )
            prefab.Prewarm(pool);
    }

    /// <summary>
    /// Removes exactly the handlers Init added. Init must run first and with the same session,
    /// since every line here dereferences GameSessionModel.
    /// </summary>
    public void Cleanup()
    {
        GameSessionModel.OnRoadChunkCreated.RemoveListener(OnRoadChunkCreated);
        GameSessionModel.OnRoadChunkDestroyed.RemoveListener(OnRoadChunkDestroyed);
        GameSessionModel.OnRoadOverlayCreated.RemoveListener(OnRoadChunkCreated);
        GameSessionModel.OnRoadOverlayDestroyed.RemoveListener(OnRoadChunkDestroyed);

        GameSessionModel.OnVehicleCreated.RemoveListener(OnVehicleCreated);
        GameSessionModel.OnVehicleDestroyed.RemoveListener(OnVehicleDestroyed);
        GameSessionModel.OnDroneCreated.RemoveListener(OnDroneCreated);
        GameSessionModel.OnDroneDestroyed.RemoveListener(OnDroneDestroyed);
        GameSessionModel.OnProjectileCreated.RemoveListener(OnProjectileCreated);
        GameSessionModel.OnProjectileDestroyed.RemoveListener(OnProjectileDestroyed);
        GameSessionModel.OnPickupCreated.RemoveListener(OnPickupCreated);
        GameSessionModel.OnPickupDestroyed.RemoveListener(OnPickupDestroyed);

        GameSessionModel.OnObstacleCreated.RemoveListener(OnObstacleCreated);
        GameSessionModel.OnObstacleDestroyed.RemoveListener(OnObstacleDestroyed);
    }

    /// <summary>
    /// Ticks views kind by kind in a fixed order: road chunks, vehicles, drones, bullets, pickups,
    /// obstacles, then foreshadows. Null entries are skipped rather than removed.
    /// </summary>
    public void Tick(float deltaTime)
    {
        for (int i=0; i<RoadChunks.Count; i++)
        {
            if (RoadChunks[i] != null) { RoadChunks[i].Tick(deltaTime);}
        }

        for (int i=0; i<Vehicles.Count; i++)
        {
            if (Vehicles[i] != null) { Vehicles[i].Tick(deltaTime); }
        }

        for (int i=0; i<Drones.Count; i++)
        {
            if (Drones[i] != null) { Drones[i].Tick(deltaTime); }
        }

        for (int i=0; i<Bullets.Count; i++)
        {
            if (Bullets[i] != null) { Bullets[i].Tick(deltaTime); }
        }

        for(int i=0; i<Pickups.Count; i++)
        {
            if (Pickups[i] != null) { Pickups[i].Tick(deltaTime); }
        }

        for(int i=0; i<Obstacles.Count; i++)
        {
            if (Obstacles[i] != null) { Obstacles[i].Tick(deltaTime); }
        }

        for(int i=0; i<Foreshadows.Count; i++)
        {
            if (Foreshadows[i] != null) { Foreshadows[i].Tick(deltaTime); }
        }
    }

    /// <summary>
    /// Creates a bare GameObject carrying T and parents it without keeping world position, so it
    /// sits at the parent's origin.
    /// </summary>
    T MakeView<T>(String name, GameObject parent)
    {
        GameObject gameObject = new GameObject(name, typeof(T));
        gameObject.transform.SetParent(parent.transform, false);
        return gameObject.GetComponent<T>();
    }

    /// <summary>
    /// Returns wantedWorldSize divided by boundsHeight, because the two factors of 100 cancel.
    /// Example: wanted 2 and bounds 0.5 give a normal height of 50, a base of 0.04 and a result of
    /// 4. A wanted size of zero or less returns the default 100.
    /// </summary>
    public static float CalculateWorldScale(float wantedWorldSize, float boundsHeight)
    {
        float worldScale = 100f;

        if (wantedWorldSize > 0)
        {
            float boundsNormalHeight = boundsHeight*100;
            float baseScale = wantedWorldSize / boundsNormalHeight;
            worldScale = 100*baseScale;
        }

        return worldScale;
    }

    #region roadchunks

    void OnRoadChunkCreated(RoadChunkModel roadChunk)
    {
        // A null view from MakeView is not stored.
        RoadChunkView roadChunkView = RoadChunkView.MakeView(roadChunk, null, Pool);
        if (roadChunkView != null)
            RoadChunks.Add(roadChunkView);
    }

    void OnRoadChunkDestroyed(RoadChunkModel roadChunk)
    {
        // Matches by model reference; when no view matches, nothing is released.
        RoadChunkView roadChunkView = RoadChunks.Find(r => r.Model == roadChunk);

        if (roadChunkView != null)
        {
            GameObjectPool.Release(roadChunkView);
            RoadChunks.Remove(roadChunkView);
        }
    }

    #endregion

    #region vehicles

    void OnVehicleCreated(VehicleModel vehicle)
    {
        VehicleView vehicleView = VehicleView.MakeView(vehicle, null, Pool);
        Vehicles.Add(vehicleView);
    }

    void OnVehicleDestroyed(VehicleModel vehicle)
    {
        VehicleView vehicleView = FindVehicleView(vehicle);

        if (vehicleView != null)
        {
            DestroyVehicleView(vehicleView);
        }
        else
        {
            // A missing view is only logged, and the list is left as it is.
            Logger.WarnCh("MPool", "Failed to find vehicle view for", vehicle.InstanceId, vehicle.GetHashCode());
        }
    }

    VehicleView FindVehicleView(VehicleModel vehicle)
    {
        VehicleView vehicleView = null;
        foreach (VehicleView view in Vehicles)
        {
            if (view.Model == vehicle)
            {
                vehicleView = view;
                break;
            }
        }

        return vehicleView;
    }

    /// <summary>
    /// Dead vehicles explode before release; living ones, removed for any other reason, vanish
    /// without an effect.
    /// </summary>
    void DestroyVehicleView(VehicleView vehicleView)
    {
        if (!vehicleView.Model.Health.IsAlive)
        {
            vehicleView.Explode();
        }

        GameObjectPool.Release(vehicleView);

        Vehicles.Remove(vehicleView);
    }

    #endregion

    #region drones
    void OnDroneCreated(DroneModel drone)
    {
        DroneView droneView = DroneView.MakeView(drone, null, Pool);
        Drones.Add(droneView);
    }

    void OnDroneDestroyed(DroneModel drone)
    {
        foreach (DroneView view in Drones)
        {
            // The return right after Remove is required, because continuing a foreach over a list
            // that was just changed would throw. Drones are destroyed through the view rather than
            // released to the pool.
            if (view && view.Model == drone)
            {
                view.Destroy();
                Drones.Remove(view);
                return;
            }
        }
    }
    #endregion

    #region bullets

    void OnProjectileCreated(ProjectileModel bullet)
    {
        BulletView bulletView = BulletView.MakeView(bullet, null, Pool);
        Bullets.Add(bulletView);
    }

    void OnProjectileDestroyed(ProjectileModel bullet)
    {
        foreach (BulletView view in Bullets)
        {
            if (view && view.Model == bullet)
            {
                GameObjectPool.Release(view);
                Bullets.Remove(view);
                return;
            }
        }
        // Reached only when no view matched; the warning is the only effect.
        Logger.WarnCh("MPool", "Projectile destroyed", bullet.InstanceId, bullet.GetHashCode(), "but no view found");
    }

    #endregion

    #region pickups

    void OnPickupCreated(PickupModel pickup)
    {
        // Pickup views also receive the session model, unlike the other kinds.
        PickupView pickupView = PickupView.MakeView(pickup, null, Pool, GameSessionModel);
        Pickups.Add(pickupView);
    }

    void OnPickupDestroyed(PickupModel pickup)
    {
        foreach (PickupView view in Pickups)
        {
            if (view && view.Model == pickup)
            {
                GameObjectPool.Release(view);
                Pickups.Remove(view);
                return;
            }
        }
    }

    #endregion

    #region obstacles

    void OnObstacleCreated(ObstacleModel obstacle)
    {
        // One obstacle can produce both an obstacle view and a foreshadow view; either may be null
        // and is then not tracked.
        ObstacleView obstacleView = ObstacleView.MakeView(obstacle, null, Pool);
        if (obstacleView != null)
            Obstacles.Add(obstacleView);

        ForeshadowView foreshadowView = ForeshadowView.MakeView(obstacle, null, Pool);
        if (foreshadowView != null)
            Foreshadows.Add(foreshadowView);
    }

    void OnObstacleDestroyed(ObstacleModel obstacle)
    {
        foreach (ObstacleView view in Obstacles)
        {
            if (view && view.Model == obstacle)
            {
                // The explosion plays only for an obstacle whose health says it died.
                if( !obstacle.Health.IsAlive )
                {
                    view.Explode();
                }
                GameObjectPool.Release(view);
                Obstacles.Remove(view);
                // The break is needed because the list was just changed inside its own foreach.
                break;
            }
        }

        // The foreshadow is found first and released after the loop, so the list is not changed
        // while it is being enumerated.
        ForeshadowView foreshadow = null;
        foreach (ForeshadowView view in Foreshadows)
        {
            if (view && view.Model == obstacle)
            {
                foreshadow = view;
                break;
            }
        }
        if (foreshadow != null)
        {
            GameObjectPool.Release(foreshadow);
            Foreshadows.Remove(foreshadow);
        }
    }

    #endregion
}
