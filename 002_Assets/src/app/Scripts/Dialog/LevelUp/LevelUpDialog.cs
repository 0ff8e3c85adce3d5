/*
 * Plays queued level-up events one after another, animating a fill bar and level number from the
 * old level to the new one and revealing the reward for the level reached. Start launches a single
 * coroutine that drains the static queue, awaiting each event before the next, and sets CanClose
 * once the queue is empty. Continue sets Skip, which cuts short every wait and completes running
 * tweens; calling it again after playback closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using pelvotro.pangolin.config;

public class LevelUpDialog : BaseDialog
{
    public class LevelEvent
    {
        public int FromLevel;
        public int ToLevel;
    }

    public Image LevelUpFiller;
    public Text LevelUpText;
    public ParticleSystem LevelUpVFX;
    public RectTransform RewardContent;
    public RectTransform NumberContent;
    public RewardEffects RewardEffects;
    public ButtonSymbol AcceptButton;
    public UIAnimSequence LevelFlipAnim;

    private readonly List<LevelUpReward> Elements = new List<LevelUpReward>();

    /// <summary>
    /// Static, so events can be queued before the dialog exists; Play dequeues every entry and
    /// ignores null ones.
    /// </summary>
    public static readonly Queue<LevelEvent> LevelEventQueue = new Queue<LevelEvent>();

    public bool Skip { get; private set; }
    public bool CanClose { get; private set; }

    protected override void Start()
    {
        base.Start();
        StartCoroutine(Play());
    }

    IEnumerator Play()
    {
        bool firstEvent = true;
        LevelEvent levelEvent;
        while (LevelEventQueue.Count > 0)
        {
            levelEvent = LevelEventQueue.Dequeue();
            Logger.InfoCh("UI", "LevelUpDialog pulling level event off the queue", levelEvent?.FromLevel, "->", levelEvent?.ToLevel);
            if (levelEvent != null)
            {
                // Each event finishes before the next is dequeued; later events reuse the reward
                // row unless they start a new bracket.
                yield return StartCoroutine(Play(levelEvent, firstEvent));
                firstEvent = false;
            }
        }

        CanClose = true;
    }

    IEnumerator Play(LevelEvent levelEvent, bool firstEvent)
    {
        // Levels are grouped in brackets of ten, e.g. FromLevel 23 gives minLevel 20 and maxLevel
        // 30, so the row holds the 11 levels 20 to 30.
        int minLevel = (levelEvent.FromLevel / 10) * 10;
        int maxLevel = minLevel + 10;

        LevelUpText.text = levelEvent.FromLevel.ToString();

        float fillAmount = (levelEvent.FromLevel - minLevel) / 10f;
        // Maps the 0–1 bracket progress into part of the image, e.g. FromLevel 23 gives 0.3 and a
        // fill of about 0.318.
        LevelUpFiller.fillAmount = (0.045416668f + (0.9091667f * fillAmount));

        bool newLevelBracket = levelEvent.FromLevel % 10 == 0;

        if (newLevelBracket && !Skip)
        {
            LevelFlipAnim.OnTriggerSequence();
            yield return StartCoroutine(WaitNotSkipped(0.65f));

            if (Skip && LevelFlipAnim.IsPlaying())
            {
                LevelFlipAnim.Skip(true);
            }
        }

        if (firstEvent || newLevelBracket)
        {
            RewardContent.gameObject.DestroyChildren();
            NumberContent.gameObject.DestroyChildren();

            Elements.Clear();

            // A bracket change is treated like a first event, so the row below is rebuilt.
            firstEvent = true;
        }

        if (firstEvent)
        {
            for (int i = minLevel; i <= maxLevel; i++)
            {
                PlayerLevelTemplate level = GameConfigHandler.Instance.GetPlayerLevel(i);
                LevelUpReward levelInstance = LevelUpReward.Create(this, level, RewardContent, false);

                var numberText = Instantiate(ResourceCache.Load<Text>("UIPrefabs/LevelUp/Number"), NumberContent, false);
                if (numberText != null)
                {
                    numberText.text = string.Format("{0:00}", i);
                }

                // Levels up to FromLevel show as earned, ToLevel as unearned and the rest as
                // locked.
                levelInstance.SetState(i <= levelEvent.FromLevel ? LevelUpReward.RewardStates.Earned :
                    i == levelEvent.ToLevel ? LevelUpReward.RewardStates.Unearned :
                    LevelUpReward.RewardStates.Locked);
                levelInstance.Init(this);

                Elements.Add(levelInstance);
            }
        }

        // Assumes ToLevel lies within the bracket, e.g. 23 to 24 picks index 4.
        LevelUpReward level2Instance = Elements[levelEvent.ToLevel - minLevel];
        level2Instance.SetState(LevelUpReward.RewardStates.Ready);

        // Give initial animations time to play
        if (firstEvent)
        {
            yield return StartCoroutine(WaitNotSkipped(0.65f));
        }

        // Slight pause before continuing the animation
        yield return StartCoroutine(WaitNotSkipped(0.7f));

        fillAmount = (levelEvent.ToLevel - minLevel) / 10f;

        App.Instance.Sound.Play("tally");

        // When skipped, the fill and text jump straight to the new level without the sound and
        // effects.
        if (!Skip)
        {
            Tween tween = LevelUpFiller
                .DOFillAmount((0.045416668f + (0.9091667f * fillAmount)), 0.8f)
                .OnComplete(() =>
                {
                    App.Instance.Sound.Play("boost_xp");
                    LevelUpVFX.Play();
                    LevelUpText.text = levelEvent.ToLevel.ToString();
                    LevelUpText.transform.DOPunchScale(Vector3.one * 0.35f, 0.55f, 5, 1f);
                });

            if (!Skip)
            {
                yield return StartCoroutine(WaitNotSkipped(0.8f));
            }

            // If Skip was set during the wait, completing the tween still fires its OnComplete
            // effects.
            if (Skip && tween.IsPlaying())
            {
                tween.Complete();
            }
        }
        else
        {
            LevelUpFiller.fillAmount = (0.045416668f + (0.9091667f * fillAmount));
            LevelUpText.text = levelEvent.ToLevel.ToString();
        }

        // Start the level transition
        if (level2Instance != null)
        {
            if (!Skip)
            {
                yield return StartCoroutine(level2Instance.Reward(Skip));
            }
            else
            {
                // When skipped, the reward animation runs without being awaited, so the next event
                // starts at once.
                StartCoroutine(level2Instance.Reward(Skip));
            }
        }
    }

    /// <summary>
    /// Checks Skip every frame and returns early once it is set, so skipping ends any wait in
    /// progress.
    /// </summary>
    public IEnumerator WaitNotSkipped(float duration)
    {
        if (Skip)
        {
            yield break;
        }

        float time = 0f;
        while (time < duration && !Skip)
        {
            yield return null;
            time += Time.deltaTime;
        }
    }

    public void Continue()
    {
        if (!Skip)
        {
            Skip = true;
        }

        // A Continue during playback only sets Skip; the dialog closes on a Continue that comes
        // once all events have played.
        if (CanClose)
        {
            Close();
        }
    }
}
