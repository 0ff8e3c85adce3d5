/*
 * Shows the player's picture, name, level with XP bar, league score multiplier and trophy icon.
 * Start subscribes to load, resource and player-details events on the app bus and refreshes once;
 * OnDestroy removes the same listeners. Load and details events redraw everything, while resource
 * events redraw only the level and XP bar.
 */
using UnityEngine;
using UnityEngine.UI;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;

public class ProfileWidget : MonoBehaviour
{
    [SerializeField]
    UnityEngine.UI.Image ProfilePicture;

    [SerializeField]
    UnityEngine.UI.Image Trophy;

    [SerializeField]
    UnityEngine.UI.Text Name;

    [SerializeField]
    UnityEngine.UI.Text Level;

    [SerializeField]
    UnityEngine.UI.Slider XP;

    [SerializeField]
    UnityEngine.UI.Text ScoreMultiplierText;

    /// <summary>
    /// Null until a profile arrives, and resource events are ignored while it is null.
    /// </summary>
    private PlayerProfile Profile;

    protected void Start()
    {
        Profile = App.Instance.Profile;
        App.Instance.Bus.AddListener<LoadEvent>(OnLoad);
        App.Instance.Bus.AddListener<ResourceChangedEvent>(HandleResourcesChanged);
        App.Instance.Bus.AddListener<PlayerDetailsChangedEvent>(OnPlayerDetailsChanged);

        Refresh(App.Instance.Profile);
    }

    protected void OnDestroy()
    {
        App.Instance.Bus.RemoveListener<LoadEvent>(OnLoad);
        App.Instance.Bus.RemoveListener<ResourceChangedEvent>(HandleResourcesChanged);
        App.Instance.Bus.RemoveListener<PlayerDetailsChangedEvent>(OnPlayerDetailsChanged);
    }

    private void OnPlayerDetailsChanged(PlayerDetailsChangedEvent change)
    {
        Refresh(change.PlayerProfile);
    }

    private void OnLoad(LoadEvent load)
    {
        Refresh(load.profile);
    }

    private void Refresh(PlayerProfile profile)
    {
        if (profile == null)
        {
            return; // too early
        }
        Profile = profile;

        if (ProfilePicture != null)
        {
            ResourceCache.LoadSpriteIntoImage(Profile.ProfileImage, ProfilePicture);
        }

        if (Name != null)
        {
            Name.text = Profile.Name;
        }

        // Reuses the level and XP path by passing a synthetic Xp change event.
        HandleResourcesChanged(new ResourceChangedEvent() { type = ResourceType.Xp });

        // The multiplier and trophy are left unchanged when the league config has no entry or room
        // for this profile.
        var entryConfig = GameConfigHandler.Instance.GetLeagueRoomEntry(Profile);
        if(entryConfig != null)
        {
            ScoreMultiplierText.text = entryConfig.multiplier.ToString();
        }

        var roomConfig = GameConfigHandler.Instance.GetLeagueRoom(Profile);
        if (roomConfig != null && Trophy != null)
        {
            ResourceCache.LoadSpriteIntoImage(roomConfig.WheelIcon, Trophy);
        }
    }

    protected virtual void HandleResourcesChanged(ResourceChangedEvent change)
    {
        if (Profile == null)
        {
            return; // too early
        }

        if (change.type != ResourceType.Xp && change.type != ResourceType.Level)
        {
            return;
        }

        if (Level != null && XP != null)
        {
            var profile = App.Instance.Profile;
            int level = profile.Resources.Level;
            int xp = profile.Resources.Get(ResourceType.Xp);
            var currentLevel = profile.Resources.LevelConfig;
            var nextLevel = profile.Resources.NextLevel;

            // The bar spans the current level's XP band. E.g. from 1000 to 1500, 1200 XP shows 40%
            // filled. At the last level the maximum is int.MaxValue, leaving the bar near empty.
            XP.minValue = currentLevel.XpRequired;
            XP.maxValue = nextLevel == null ? int.MaxValue : nextLevel.XpRequired;
            XP.value = xp;
            Level.text = level.ToString();
        }
    }

    public void ChangeName()
    {
        // Opens the name change dialog loaded from Resources.
        App.Instance.RootUI.AddDialogPrefab<BaseDialog>(Resources.Load<BaseDialog>("UIPrefabs/NameChange"));
    }
}
