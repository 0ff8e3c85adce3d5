/*
 * Fills Content with mission elements in a fixed order: an optional event-mission element, one per
 * active mission, then empty slots up to the configured active mission count, each sliding in with
 * a growing delay. Init runs once, stores the profile, subscribes to mission events and builds the
 * list. Rebuild destroys every element and builds them again, and also runs when a mission refresh
 * finishes. A resolved mission plays the "Complete" animation on its element, while Refresh reuses
 * existing elements instead of recreating them.
 */
using System.Collections.Generic;
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using UnityEngine;

public class MissionDisplayWidget : MonoBehaviour
{
    public Transform Content;
    public MissionDisplayElement ElementPrefab;
    public MissionDisplayElement EmptyElementPrefab;
    public MissionDisplayElement EventJobPrefab;

    public PlayerProfile Profile;
    public bool AutoInit;
    public bool ShowEmptyJobs = true;
    public bool ShowEventJob;
    public bool ShowStandardJobs = true;

    public RewardEffects RewardEffects;
    public CanvasGroup CanvasGroup;

    /// <summary>
    /// Elements in build order, used to find the element for a mission and to refresh progress;
    /// cleared on every Rebuild.
    /// </summary>
    private List<MissionDisplayElement> Elements = new List<MissionDisplayElement>();
    private bool IsInitialised;

    protected void Start()
    {
        if (AutoInit)
        {
            Init(App.Instance.Profile);
        }
    }

    public void Init(PlayerProfile profile)
    {
        // Later calls return at once, so a second Init with another profile keeps the first one
        // and adds no duplicate listeners.
        if (IsInitialised) return;

        IsInitialised = true;

        Profile = profile;

        if (Profile != null)
        {
            Profile.EventBus.AddListener<MissionRefreshFinished>(onMissionRefreshFinished, gameObject);
            Profile.EventBus.AddListener<MissionResolved>(onMissionResolved, gameObject);
        }

        Rebuild();
    }

    private void onMissionRefreshFinished(MissionRefreshFinished missionRefreshFinished)
    {
        Rebuild();
    }

    private void onMissionResolved(MissionResolved missionResolved)
    {
        MissionDisplayElement element = Elements.Find(s => s.Mission == missionResolved.mission);
        if (element != null)
        {
            UIAnimSequence.OnTriggerSequence(element.gameObject, "Complete");
        }
    }

    public void Rebuild(float animDuration = 0.45f, float animDelayIncrement = 0.1f)
    {
        // Daily missions are refreshed before anything is built, so the list reflects the
        // refreshed active missions.
        Profile.Missions.RefreshDailyMissions(missionCategoryTypes: MissionCategoryType.Daily);

        Elements.Clear();
        Content.gameObject.DestroyChildren();
        int emptyCount = 0;
        // With the defaults, the event element starts at delay 0, the first mission at 0.1, the
        // second at 0.2, continuing across all three groups.
        float delay = 0;

        if (ShowEventJob && Profile.Events.ActiveMission != null)
        {
            var misDisp = Instantiate(EventJobPrefab);
            if (misDisp != null)
            {
                misDisp.transform.SetParent(Content, false);
                misDisp.Init(Profile, this, Profile.Events.ActiveMission, animDuration, delay);
                Elements.Add(misDisp);
                delay += animDelayIncrement;
            }
        }

        if (ShowStandardJobs)
        {
            for (int i = 0; i < Profile.Missions.ActiveMissionCount; i++)
            {
                PlayerMissions.MissionEntry mission = Profile.Missions.ActiveMissions[i];
                var misDisp = Instantiate(ElementPrefab);
                if (misDisp != null)
                {
                    misDisp.transform.SetParent(Content, false);
                    misDisp.Init(Profile, this, mission, animDuration, delay);
                    Elements.Add(misDisp);
                    delay += animDelayIncrement;
                    // Complete but unresolved missions whose element has a TutorialObject get
                    // numbered IDs in order: MissionComplete1, MissionComplete2, and so on.
                    if (mission != null && mission.Entry != null && mission.Entry.Complete && !mission.Entry.Resolved)
                    {
                        TutorialObject tutorialObj = misDisp.gameObject.GetComponent<TutorialObject>();
                        if (tutorialObj != null)
                        {
                            emptyCount++;
                            tutorialObj.TutorialObjectID = "MissionComplete" + emptyCount;
                        }
                    }
                }
            }

            if (ShowEmptyJobs)
            {
                int rechargeCount = 0;
                if (EmptyElementPrefab != null)
                {
                    // Fills the remaining slots; for example, a configured count of 3 with 1
                    // active mission adds two empty elements with recharge offsets 0 and 1, and
                    // none when all slots are taken.
                    for (int i = Profile.Missions.ActiveMissionCount; i < GameConfigHandler.Instance.GlobalConfig.ActiveMissionCount; i++)
                    {
                        var misDisp = Instantiate(EmptyElementPrefab);
                        if (misDisp != null)
                        {
                            misDisp.transform.SetParent(Content, false);
                            // Empty elements get a null mission, so their Init skips the mission
                            // content and at most plays the slide-in.
                            misDisp.Init(Profile, this, null, animDuration, delay);
                            misDisp.SetRechargeOffset(rechargeCount++);
                            delay += animDelayIncrement;
                            Elements.Add(misDisp);
                        }
                    }
                }
            }
        }
    }

    public MissionDisplayElement GetElement(PlayerMissions.MissionEntry entry)
    {
        return Elements.Find(s => s.Mission == entry);
    }

    public void RefreshProgress()
    {
        foreach (MissionDisplayElement element in Elements)
        {
            element.RefreshProgress();
        }
    }

    public void Refresh()
    {
        Profile.Missions.RefreshDailyMissions(missionCategoryTypes: MissionCategoryType.Daily);

        var profileMissions = new List<PlayerMissions.MissionEntry>(Profile.Missions.ActiveMissions);
        var existingMissions = new List<MissionDisplayElement>(Elements);

        // unchangedMissions are active missions that already have an element, and removeMissions
        // are elements whose mission is still active; removing both leaves the new missions in
        // profileMissions and the elements whose mission is not active in existingMissions.
        var unchangedMissions = profileMissions.FindAll(mission => existingMissions.Find(element => element.Mission == mission) != null);
        var removeMissions = existingMissions.FindAll(element => profileMissions.Find(mission => mission == element.Mission) != null);

        unchangedMissions.ForEach(mission => profileMissions.Remove(mission));
        removeMissions.ForEach(element => existingMissions.Remove(element));

        // Do the others first
        int count = Mathf.Min(profileMissions.Count, existingMissions.Count);
        // Pairs the leftovers by index and re-initialises each element with a new mission, sliding
        // in over 0.6 with delays 0, 0.2, 0.4; anything beyond the shorter list is left as it is.
        for (int i = 0; i < count; i++)
        {
            existingMissions[i].Init(Profile, this, profileMissions[i], 0.6f, i * 0.2f);
        }
    }
}
