/*
 * Runs a chest-opening dialog in which reward icons scroll from a start point to an end point
 * until the player presses open. Show must be called before the first Update, because Update reads
 * the shuffled spin list it builds. Start sets the slow scrolling speeds. The open button starts
 * Open_Sequence, which speeds up the scroll, swaps the chest visuals and plays each granted reward
 * through rewardEffects. The state field links the steps: Spinning allows opening, Opening still
 * scrolls, and Opened stops the scroll and allows closing from the background.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using pelvotro.pangolin.config;
using pelvotro.utils;
using UnityEngine;
using UnityEngine.UI;

public class GachaRewardDialog : BaseDialog, IChestRewardDialog
{
    enum State
    { 
        Spinning,
        Opening,
        Opened
    }
    [SerializeField]
    private Text Title;
    [SerializeField]
    private NamedEnableGroup[] NamedEnableGroups = new NamedEnableGroup[0];
    [SerializeField]
    private GameObject ChestOpening;
    [SerializeField]
    private GameObject ChestOpened;
    [SerializeField]
    private GameObject rewardContainer;
    [SerializeField]
    private Transform rewardStartPosition;
    [SerializeField]
    private Transform rewardEndPosition;
    [SerializeField]
    private ButtonSymbol openButton;

    [SerializeField]
    private RewardProxy spinningRewardProxy;
    [SerializeField]
    private RewardEffects rewardEffects;
    [SerializeField]
    private UIAnimSequence chestOpenAnim;

    // Settings
    [SerializeField]
    private float normalSpeed = 2;
    /// <summary>
    /// Speeds are path lengths per second, so normalSpeed 2 crosses the start-to-end path in 0.5 s
    /// and openingSpeed 20 crosses it in 0.05 s.
    /// </summary>
    [SerializeField]
    private float openingSpeed = 20;
    [SerializeField]
    private float openingDuration = 2;
    [SerializeField]
    private float normalSpawnInterval = 0.25f;
    [SerializeField]
    private float openingSpawnInterval = 0.00625f;
    [SerializeField]
    private Vector3 normalRewardScale = new Vector3(1, 1, 1);
    [SerializeField]
    private Vector3 openingRewardScale = new Vector3(1, 2, 1);
    [SerializeField]
    private float rewardDisplayTime = 2;
    [SerializeField]
    private string betweenRewardSound = "card_flyoff";

    /// <summary>
    /// Pool on rewardContainer; the scrolling clones come from it and go back to it when they reach
    /// the end.
    /// </summary>
    private GameObjectPool pool;

    // Runtime values
    private Vector3 rewardScale = new Vector3(1, 1, 1);
    private State state = State.Spinning;
    private float nextSpawnCountdown;

    float spawnInterval = 0.25f;
    float spinSpeed = 2;
    /// <summary>
    /// Transforms now scrolling, in spawn order; Update moves them and removes any that have passed
    /// the end point.
    /// </summary>
    readonly List<Transform> spinningRewards = new List<Transform>();

    ChestTemplate Chest;
    Reward[] Rewards;
    int playerLevelAtTimeOfReward;
    /// <summary>
    /// The chest's reward templates, each repeated by its quantity and shuffled, cycled in order to
    /// feed the scroll.
    /// </summary>
    Reward[] rewardTemplatesToSpin;
    int spinningRewardsCounter = 0;

    protected override void Awake()
    {
        base.Awake();
        // Adds the pool only if the container lacks one, then hands it to the proxy so CloneInner
        // draws from it.
        pool = rewardContainer.AddMissingComponent<GameObjectPool>();
        spinningRewardProxy.SetupPool(pool);
    }

    protected override void Start()
    {
        base.Start();
        spinSpeed = normalSpeed;
        spawnInterval = normalSpawnInterval;

        if (openButton)
        {
            openButton.SetOnClick(HandleOpenButton);
        }

        App.Instance.Sound.Play("chest_carousel_start");
        App.Instance.Sound.Play("chest_carousel_rolling");

        GameObjectUtils.SetActiveIfExists(ChestOpening, true);
        GameObjectUtils.SetActiveIfExists(ChestOpened, false);
    }

    protected override void Update()
    {
        base.Update();

        // Once Opened, nothing moves or spawns, so any icons still on screen stay where they were.
        if (state != State.Opened)
        {
            Vector3 difference = rewardEndPosition.position - rewardStartPosition.position;
            float distance = difference.magnitude;
            Vector3 directionToMove = difference/distance;
            // The whole start-to-end vector scaled by spinSpeed, so a frame of 0.01 s at speed 2
            // moves an item 2% of the path.
            Vector3 move = difference*spinSpeed*Time.deltaTime;
            for (int i = 0; i < spinningRewards.Count; ++i)
            {
                var item = spinningRewards[i];
                item.transform.position += move;
                item.transform.localScale = rewardScale;
                // Projecting onto the path direction and dividing by its length gives the fraction
                // travelled; 1 or more means the item has reached or passed the end.
                float dot = Vector3.Dot(directionToMove, item.transform.position - rewardStartPosition.position);
                float movedDistance = dot / distance;
                if (movedDistance >= 1)
                {
                    // Decrementing i keeps the next item from being skipped after the removal
                    // shifts the list down.
                    spinningRewards.RemoveAt(i--);
                    PooledGameObject.Release(item.gameObject);
                }
            }

            nextSpawnCountdown -= Time.deltaTime;

            if (nextSpawnCountdown <= 0)
            {
                // Adds the interval rather than resetting it, so the spawn rhythm holds. Only one
                // spawn can happen per frame, so an interval shorter than the frame, such as
                // 0.00625 s at 60 fps, gives one spawn per frame.
                nextSpawnCountdown += spawnInterval;
                if (spinningRewardsCounter < rewardTemplatesToSpin.Length)
                {
                    var item = rewardTemplatesToSpin[spinningRewardsCounter];
                    SpawnSpinningReward(item);
                }

                // Wraps to the first template after the last one. With an empty list the counter
                // goes back to 0 and nothing spawns.
                if (++spinningRewardsCounter >= rewardTemplatesToSpin.Length)
                {
                    spinningRewardsCounter = 0;
                }
            }
        }
    }

    public void SpawnSpinningReward(Reward item)
    {
        GameObject obj = spinningRewardProxy.CloneInner(item);
        if (obj != null)
        {
            obj.transform.position = rewardStartPosition.position;
            spinningRewards.Add(obj.transform);
        }
    }

    void HandleOpenButton()
    {
        // Starting only from Spinning keeps repeated clicks from starting a second sequence.
        if (state == State.Spinning)
        {
            StartCoroutine(Open_Sequence());
        }
    }

    IEnumerator Open_Sequence()
    {
        state = State.Opening;

        App.Instance.Sound.Stop("chest_carousel_rolling");
        App.Instance.Sound.Play("chest_carousel_opening");
        if (chestOpenAnim)
        {
            chestOpenAnim.OnTriggerSequence();
        }
        openButton.gameObject.SetActive(false);
        float t = 0f;
        while (t < openingDuration)
        {
            // Proportion stays below 1, so the final values stop short of the opening targets.
            // With openingDuration 2, at t = 1 s speed is 11 and scale is (1, 1.5, 1).
            float proportion = t/openingDuration;
            spinSpeed = Mathf.Lerp(normalSpeed, openingSpeed, proportion);
            spawnInterval = Mathf.Lerp(normalSpawnInterval, openingSpawnInterval, proportion);
            rewardScale = Vector3.Lerp(normalRewardScale, openingRewardScale, proportion);
            yield return null;
            t += Time.deltaTime;
        }
        App.Instance.Sound.Play("chest_carousel_open");

        GameObjectUtils.SetActiveIfExists(ChestOpening, false);
        GameObjectUtils.SetActiveIfExists(ChestOpened, true);

        // populate slots
        if (rewardEffects)
        {
            for (int i = 0; i < Rewards.Length; ++i)
            {
                if (i != 0)
                {
                    App.Instance.Sound.Play(betweenRewardSound);

                    //only wait between consecutive card rewards
                    yield return new WaitForSeconds(rewardDisplayTime);
                }

                Reward reward = Rewards[i];

                // The last argument is true for every reward except the last one.
                yield return rewardEffects.AddReward(reward, playerLevelAtTimeOfReward, false, i < Rewards.Length-1);
            }

            yield return rewardEffects.Teardown();
        }

        // Reached right after the animation when rewardEffects is absent.
        state = State.Opened;
    }

    public override void CloseFromBackground()
    {
        // The dialog cannot be dismissed from the background until the sequence has finished.
        if (state == State.Opened)
        {
            Close();
        }
    }

    public void Show(ChestTemplate chest, Reward[] rewards, int playerLevelAtTimeOfReward, bool useConfirmButton)
    {
        this.playerLevelAtTimeOfReward = playerLevelAtTimeOfReward;
        Chest = chest;
        Rewards = rewards;
        NamedEnableGroup.Setup(NamedEnableGroups, chest.UIEnableGroup);
        // For example, rewards A×2 and B×1 become A, A, B in a random order, since each element
        // gets a random sort key.
        rewardTemplatesToSpin = chest.GetRewards().SelectMany(r => Enumerable.Repeat(r, r.quantity)).OrderBy(r => UnityEngine.Random.Range(0, 1f)).ToArray();
        spinningRewardsCounter = 0;

        Title.text = Lang.Tran(Chest.ChestName);
    }
}
