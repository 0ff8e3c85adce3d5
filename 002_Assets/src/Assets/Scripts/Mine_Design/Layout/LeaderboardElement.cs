/*
 * Fills one pooled leaderboard row from a league room entry, a top player or a boss, and drives
 * its rank-change and movement animations. The full Set stores the rank, the previous rank and the
 * vehicle identifiers in fields. ActivateRankChange, LoadVehicleDisplay and the vehicle animation
 * read those fields later, so Set must run first. When animating, the rank label starts at the
 * previous rank, and ActivateRankChange then writes the new one while revealing the arrow and
 * label. StartMoving and StopMoving return coroutines that finish once their animation sequence
 * stops playing, so callers can yield on them in turn.
 */
using System.Collections;
using pelvotro.pangolin;
using pelvotro.pangolin.model;
using pelvotro.pangolin.Util;
using pelvotro.utils;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardElement : MonoBehaviour, IPoolableGameObject
{
    public bool IsPlayer()
    {
        return isPlayer;
    }
    
    [SerializeField] private Text Name;
    public string Clide;
    [SerializeField] private Text Rank;
    [SerializeField] private Text Level;
    [SerializeField] private Text Score;
    [SerializeField] private Text Taunt;
    [SerializeField] private Image ProfileImage;
    [SerializeField] private Image PlayerBG;
    [SerializeField] private GameObject ActiveStateGO;
    [SerializeField] private GameObject DefeatedStateGO;
    [SerializeField] private Image RankChangeArrow;
    [SerializeField] private Text RankChangeLabel;
    [SerializeField] private Image GangSignIcon;
    [SerializeField] private UIAnimSequence startMoving;
    [SerializeField] private UIAnimSequence endMoving;
    [SerializeField] private UIAnimSequence showRank;
    
    [SerializeField] private pelvotro.pangolin.ui.VehicleDisplayUI vehicleDisplayUi;
    [SerializeField] private UIAnimSequence vehicleDisplayAnim;
    
    //Garage Display
    private bool isPlayer;
    /// <summary>
    /// Vehicle identifiers kept from Set for LoadVehicleDisplay; the holiday overload replaces them
    /// with the holiday's own vehicle.
    /// </summary>
    private uint carLevel;
    private uint bodyId;
    private uint paintId;
    private pelvotro.pangolin.config.LiverySlot liverySlot;

    /// <summary>
    /// -1 marks no rank; ShouldShowRankChange treats any previous rank of zero or below as absent.
    /// </summary>
    public int RankNumber = -1;
    public int PrevRankNumber = -1;

    //Pooling stuff
    public PooledGameObject PooledObject { get; private set; }

    private void Awake()
    {
        // Ensures a PooledGameObject exists on this object, adding one only if it is missing.
        PooledObject = gameObject.AddMissingComponent<PooledGameObject>();
    }

    GameObject IPoolableGameObject.gameObject => gameObject;
    
    public void OnPoolAwake()
    {
    }

    public void OnPoolSleep()
    {
    }

    public void SetForTopPlayer(long score, string name, string portrait)
    {
        Lang.SetTran(Name, "leaderboard-topplayer", "name", name);
        gameObject.name = "LeaderboardElement Top Player " + Name.text;
        Score.text = ScoreTracker.GetCommaShortenedScore(score, false);
        ResourceCache.LoadSpriteIntoImage(portrait, ProfileImage);
    }

    [UsedImplicitly]
    public void SetForBoss(long score, string name, string portrait, string taunt, string gangSign, bool defeated)
    {
        var on = true;
        Name.text = name;
        gameObject.name = "LeaderboardElement Boss " + Name.text;
        Score.text = ScoreTracker.GetCommaShortenedScore(score, false);
        Taunt.text = taunt;
        ResourceCache.LoadSpriteIntoImage(portrait, ProfileImage);
        PlayerBG.enabled = true;
        ActiveStateGO.SetActive(!defeated);
        DefeatedStateGO.SetActive(defeated == on);
        ResourceCache.LoadSpriteIntoImage(gangSign, GangSignIcon);
    }

    public void Set(int rank, LeagueRoomEntryTO newEntry)
    {
        // Passes rank as both the rank and the previous rank with animation off, so no rank change
        // is shown. isPlayer is true only when the entry's Clide equals the local profile's.
        Clide = newEntry.Clide;
        Set(rank, newEntry.Score, LeaderboardUtil.GetName(newEntry), 
            newEntry.PlayerInfo.ProfileImage, newEntry.PlayerInfo.Level, 
            newEntry.Clide == App.Instance.Profile.GetServerOrLocalClide(), 
            rank, false, newEntry.PlayerInfo.CarLevel, newEntry.PlayerInfo.BodyId, newEntry.PlayerInfo.PaintId, newEntry.PlayerInfo.LiverySlot);
    }

    // A holiday is raced in the holiday's own vehicle, so its entry shows that vehicle.
    public void Set(int rank, LeagueRoomEntryTO newEntry, pelvotro.pangolin.config.HolidayConfig holiday)
    {
        // Set runs first because it writes the vehicle fields from the entry; the lines below then
        // overwrite them, and a missing body or skin id becomes 0.
        Set(rank, newEntry);
        carLevel = (uint)holiday.mechanics.playerVehicle.level;
        bodyId = holiday.flavour.playerVehicleBody_id.GetValueOrDefault(0U);
        paintId = holiday.flavour.playerVehicleSkin_id.GetValueOrDefault(0U);
        liverySlot = holiday.flavour.playerVehicleLivery;
    }

    [UsedImplicitly]
    public void Set(int rank, long score, string name, string portrait, int level, bool isPlayer, int prevRank,
        bool animate, uint carLevel, uint bodyId, uint paintId, pelvotro.pangolin.config.LiverySlot liverySlot)
    {
        this.carLevel = carLevel;
        this.paintId = paintId;
        this.bodyId = bodyId;
        this.liverySlot = liverySlot;
        this.isPlayer = isPlayer;
        
        // With animation and a known previous rank the label starts at the old rank, e.g. prevRank
        // 5 and rank 3 show 5 until ActivateRankChange writes 3.
        SetRank(animate && prevRank > 0 ? prevRank : rank);
        Name.text = name;
        Name.color = isPlayer ? Color.black : Color.white;

        Lang.SetTran(Level, "level-number", "Level", StringUtils.AddCommasToInt(level), "Level [Level]");
        Level.color = isPlayer ? Color.black : Color.gray;

        SetScore(score);
        Score.color = isPlayer ? Color.black : Color.white;

        ResourceCache.LoadSpriteIntoImage(portrait, ProfileImage);

        PlayerBG.enabled = isPlayer;

        // Arrow and label stay hidden here; ActivateRankChange reveals them.
        RankChangeArrow.gameObject.SetActive(false);
        RankChangeLabel.gameObject.SetActive(false);

        RankNumber = rank;
        PrevRankNumber = prevRank;
        if (ShouldShowRankChange() && RankChangeArrow != null && RankChangeLabel != null)
        {
            // Lower numbers are better ranks, so going from 5 to 3 counts as up: the arrow points
            // up and is green. Otherwise it is turned 180 degrees and is red.
            var rankUp = prevRank > rank;
            RankChangeArrow.transform.localRotation = rankUp ? Quaternion.Euler(0, 0, 0) : Quaternion.Euler(0, 0, 180);
            RankChangeArrow.color = rankUp ? new Color32(0, 255, 86, 255) : new Color32(255, 84, 64, 255);
            RankChangeLabel.text = prevRank.ToString();
        }

        if (vehicleDisplayAnim)
        {
            vehicleDisplayAnim.Cache();
        }
    }

    public IEnumerator LoadVehicleDisplay()
    {
        // Reads the fields stored by Set, so call it after Set. It returns null when no vehicle
        // display is assigned, and a caller yielding on the result must allow for that.
        if (vehicleDisplayUi)
        {
            var vehicleTemplate = GameConfigHandler.Instance.GetPlayerVehicleTemplateByVehicleLevel((int)carLevel);
            var bodyConfig = GameConfigHandler.Instance.Data.GetVehicleBodyConfigById(bodyId);
            var skinConfig = GameConfigHandler.Instance.Data.GetSkinConfigById(paintId);

            return vehicleDisplayUi.SetAsync(vehicleTemplate, bodyConfig, skinConfig, liverySlot);
        }

        return null;
    }

    public Sequence StartVehicleDisplayAnimation()
    {
        return vehicleDisplayAnim.OnTriggerSequence();
    }

    public void SetRank(int setRank)
    {
        Rank.text = StringUtils.AddCommasToNumber(setRank);
    }

    public void SetNameAndProfileImage(string name, string profileImage)
    {
        Name.text = name;
        gameObject.name = "LeaderboardElement " + Name.text;
        ResourceCache.LoadSpriteIntoImage(profileImage, ProfileImage);
    }

    public bool ActivateRankChange()
    {
        var canRankChange = ShouldShowRankChange();
        RankChangeArrow.gameObject.SetActive(canRankChange);
        RankChangeLabel.gameObject.SetActive(canRankChange);
        Rank.text = StringUtils.AddCommasToNumber(RankNumber);

        if (showRank && canRankChange)
        {
            showRank.OnTriggerSequence();
        }

        return canRankChange;
    }

    private bool ShouldShowRankChange()
    {
        // A player row shows any change of rank; other rows show only an improvement, e.g. 4 to 2
        // but not 2 to 4.
        return PrevRankNumber > 0 && (isPlayer ? RankNumber != PrevRankNumber : RankNumber < PrevRankNumber);
    }

    public Coroutine StartMoving()
    {
        return StartCoroutine(StartMovingTask());
    }

    /// <summary>
    /// Triggers the sequence and checks once per frame until it stops playing; with no sequence
    /// assigned the coroutine ends at once.
    /// </summary>
    private IEnumerator StartMovingTask()
    {
        if (startMoving)
        {
            startMoving.OnTriggerSequence();
            
            while (startMoving.IsPlaying())
            {
                yield return null;
            }
        }
    }

    public void SetScore(long score)
    {
        Score.text = ScoreTracker.GetCommaShortenedScore(score, false);
    }

    public void TweenScore(long prevScore, long newScore, float duration)
    {
        // The captured prevScore is the tween's running value. The setter rewrites the text only
        // when the value changes, so frames without a change skip formatting.
        DOTween.To(() => prevScore, s =>
        {
            if (s != prevScore)
            {
                Score.text = ScoreTracker.GetCommaShortenedScore(s, false);
                prevScore = s;
            }
        }, newScore, duration)
            .SetEase(Ease.Linear);
    }

    public Coroutine StopMoving()
    {
        return StartCoroutine(StopMovingTask());
    }

    /// <summary>
    /// Same waiting pattern as StartMovingTask, for the end sequence.
    /// </summary>
    private IEnumerator StopMovingTask()
    {
        if (endMoving)
        {
            endMoving.OnTriggerSequence();

            while (endMoving.IsPlaying())
            {
                yield return null;
            }
        }
    }
}
