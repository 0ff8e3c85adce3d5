/*
 * Plays reward reveal animations in the UI. AddReward clones a reward's visual through a
 * RewardProxy and places it at a spawn origin. It can wait for a confirm button, then plays a
 * reveal animation, and for currency rewards starts a trail effect that flies to a counter. Setup
 * and teardown sequences from rewardTypeSettings stay active across consecutive rewards that match
 * the same entry. They are torn down only when a non-matching reward arrives or Teardown is
 * called. Flights are looked up in RewardsMap, which is built on Awake, so RefreshRewardsMap must
 * run again after RewardSettings change.
 */
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.ui;
using pelvotro.unityui;
using DG.Tweening;
using pangolin;
using pangolin.Utility;
using DebugConsole;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = System.Random;

public class RewardEffects : MonoBehaviour
{
    [Serializable]
    public class RewardTypeSettings
    {
        public RewardUtil.RewardType rewardType;
        public ResourceType[] currencies;
        public UIAnimSequence setup;
        public UIAnimSequence teardown;
        public RectTransform spawnOrigin;

        /// <summary>
        /// When rewardType is Currency and the currencies list is non-empty, the reward must be a
        /// CurrencyReward whose currency type is in that list. Otherwise the reward's RewardUtil
        /// type is compared directly, so an empty currencies list matches every Currency reward.
        /// </summary>
        public bool IsValid(Reward reward)
        {
            if (rewardType == RewardUtil.RewardType.Currency && currencies != null && currencies.Length > 0)
            {
                var currencyReward = reward as CurrencyReward;
                return currencyReward != null && currencyReward.Currency != null &&
                    currencies.Contains(currencyReward.Currency.type);
            }
            return RewardUtil.GetRewardType(reward) == rewardType;
        }
    }

    /// <summary>
    /// Per-resource flight configuration, looked up by Type through RewardsMap.
    /// </summary>
    [Serializable]
    public class RewardSetting
    {
        public ResourceType Type;

        [Header("Positions")]
        public RectTransform Target;
        public RectTransform Origin;

        [Header("Prefabs")]
        public GameObject VFXTrailPrefab;
        public GameObject VFXExplodePrefab;

        [Header("Audio")]
        public string Sound;
        [Range(0f, 1f)] public float BonusPathSeparation = 0.125f;
        public float BonusPathDelay = 0.1f;
    }

    /// <summary>
    /// Origin and Target left null are filled from the matching RewardSetting in
    /// AddResourceSequence; the default Duration is 0.65 seconds.
    /// </summary>
    public struct RewardEffectParameters
    {
        public ResourceType ResourceType;
        public int Amount;
        public int BonusAmount;
        public float Delay;
        public float Duration;
        public RectTransform Origin;
        public RectTransform Target;
        public bool AutoUpdateUi;

        public RewardEffectParameters(ResourceType resourceType, int amount, int bonusAmount = 0, float delay = 0f, float duration = .65f, RectTransform origin = null, RectTransform target = null, bool autoUpdateUI = true)
        {
            this.ResourceType = resourceType;
            this.Amount = amount;
            this.BonusAmount = bonusAmount;
            this.Delay = delay;
            this.Duration = duration;
            this.Origin = origin;
            this.Target = target;
            this.AutoUpdateUi = autoUpdateUI;
        }
    }

    /// <summary>
    /// Keyed by ResourceType, so a later RewardSettings entry with the same Type overwrites an
    /// earlier one.
    /// </summary>
    public readonly Dictionary<ResourceType, RewardSetting> RewardsMap = new Dictionary<ResourceType, RewardSetting>();

    [SerializeField] private RewardProxy rewardProxy;
    [SerializeField] private RewardProxy[] rewardProxies;
    /// <summary>
    /// Selects an entry of rewardProxies; an out-of-range index or a destroyed entry falls back to
    /// rewardProxy.
    /// </summary>
    [SymbolVariable, SerializeField] private int rewardProxyIndex;

    // These override the default settings below,
    // needed for special cases where you need a button that doesn't use the standard Button style
    [SymbolVariable, SerializeField] private ButtonSymbol confirmButtonOverride;
    [SymbolVariable, SerializeField] private UIAnimSequence buttonTransitionInOverride;
    [SymbolVariable, SerializeField] private UIAnimSequence buttonTransitionOutOverride;
    [SymbolVariable, SerializeField] private RectTransform[] potentialRewardSpawnOrigins;

    [SerializeField] private ButtonSymbol confirmButton;
    [SerializeField] private UIAnimSequence buttonTransitionIn;
    [SerializeField] private UIAnimSequence buttonTransitionOut;

    [SymbolVariable, SerializeField] private RewardTypeSettings[] rewardTypeSettings;
    private RewardTypeSettings currentRewardTypeSettings;

    [SerializeField] private RewardSetting[] RewardSettings;

    /// <summary>
    /// Assigning confirmButtonOverride switches both transitions to the override fields as well,
    /// even when those are unassigned, so the override set replaces the default set as a whole.
    /// </summary>
    private ButtonSymbol ConfirmButton => this.confirmButtonOverride ? this.confirmButtonOverride : this.confirmButton;
    private UIAnimSequence ButtonTransitionIn => this.confirmButtonOverride ? this.buttonTransitionInOverride : this.buttonTransitionIn;
    private UIAnimSequence ButtonTransitionOut => this.confirmButtonOverride ? this.buttonTransitionOutOverride : this.buttonTransitionOut;

    private RewardProxy RewardProxy
    {
        get
        {
            RewardProxy proxy = null;
            if (this.rewardProxies != null && this.rewardProxyIndex >= 0 && this.rewardProxyIndex < this.rewardProxies.Length)
            {
                proxy = this.rewardProxies[rewardProxyIndex];
            }
            // Unity's object truth test also treats a destroyed proxy as missing.
            if (!proxy)
            {
                proxy = this.rewardProxy;
            }
            return proxy;
        }
    }

    void Awake()
    {
        this.RefreshRewardsMap();
    }

    public void RefreshRewardsMap()
    {
        this.RewardsMap.Clear();
        foreach (var setting in RewardSettings)
        {
            RewardsMap[setting.Type] = setting;
        }
    }

    /// <summary>
    /// Holds flight tweens started by AddResourceSequence; it is emptied only by
    /// StopAllActiveEffects.
    /// </summary>
    List<DG.Tweening.Tween> activeEffects = new List<DG.Tweening.Tween>();

    /// <summary>
    /// Completing a tween jumps it to its end and runs its OnComplete, so pending explosions,
    /// currency UI events and sounds all fire at once.
    /// </summary>
    public void StopAllActiveEffects()
    {
        foreach (var tween in this.activeEffects)
        {
            tween.Complete();
        }
        this.activeEffects.Clear();
    }

    /// <summary>
    /// Unwraps a RewardTemplate to its inner reward; anything else is cast to Reward, which gives
    /// null when it is not one.
    /// </summary>
    public IEnumerator AddReward(IRewardProxy reward, int playerLevelAtTimeOfReward, bool useConfirmButton, bool autoDisappear)
    {
        var template = reward as RewardTemplate;
        return AddReward(template != null ? template.reward : reward as Reward, playerLevelAtTimeOfReward, useConfirmButton, autoDisappear);
    }

    // Spawns the reward prefab next to the UI origin which will play default animation and disappearing animation
    public IEnumerator AddReward(Reward reward, int playerLevelAtTimeOfReward, bool useConfirmButton = false, bool autoDisappear = true)
    {
        if (this.RewardProxy == null)
        {
            yield break;
        }

        // A reward that doesn't match the active type settings plays the old teardown first;
        // rewards of the same type keep it, so setup plays once per run.
        if (this.currentRewardTypeSettings != null && !this.currentRewardTypeSettings.IsValid(reward))
        {
            // Teardown sequence
            if (this.currentRewardTypeSettings.teardown != null)
            {
                yield return this.currentRewardTypeSettings.teardown.PlayYieldable();
            }
            this.currentRewardTypeSettings = null;
        }

        if (this.currentRewardTypeSettings == null)
        {
            // The first matching entry wins, so array order matters; with no match the current
            // settings stay null and the default spawn origins are used.
            foreach (var rewardTypeSetting in this.rewardTypeSettings)
            {
                if (rewardTypeSetting.IsValid(reward))
                {
                    this.currentRewardTypeSettings = rewardTypeSetting;

                    // Setup sequence
                    if (this.currentRewardTypeSettings.setup != null)
                    {
                        yield return this.currentRewardTypeSettings.setup.PlayYieldable();
                    }
                    break;
                }
            }
        }

        // A null clone ends the coroutine, after any setup sequence has already played.
        var rewardGameObject = RewardProxy.CloneInner(reward);
        if (rewardGameObject == null)
        {
            yield break;
        }

        // Keeps the clone's world position while moving it under this component.
        rewardGameObject.transform.SetParent(this.transform, true);

        if (this.currentRewardTypeSettings != null && this.currentRewardTypeSettings.spawnOrigin)
        {
            rewardGameObject.transform.position = this.currentRewardTypeSettings.spawnOrigin.position;
        }
        else
        {
            // Uses the first origin that is active in the hierarchy. A RectTransform clone copies
            // its anchoredPosition, other clones copy its world position, and with no active
            // origin the clone stays where it was created.
            foreach (var origin in this.potentialRewardSpawnOrigins)
            {
                if (origin && origin.gameObject.activeInHierarchy)
                {
                    var rectTransform = rewardGameObject.transform as RectTransform;
                    if (rectTransform)
                    {
                        rectTransform.anchoredPosition = origin.anchoredPosition;
                    }
                    else
                    {
                        rewardGameObject.transform.position = origin.position;
                    }
                    break;
                }
            }
        }

        if (!rewardGameObject.gameObject.activeSelf)
        {
            rewardGameObject.SetActive(true);
        }

        var confirmClicked = false;
        if (this.ConfirmButton && useConfirmButton)
        {
            // Finishing a running out-transition runs its hide callback now, so that callback
            // can't hide the button after it is shown again below.
            if (this.ButtonTransitionOut && this.ButtonTransitionOut.Sequence != null)
            {
                this.ButtonTransitionOut.Sequence.Complete(true);
            }
            this.ConfirmButton.gameObject.SetActive(true);
            if (this.ButtonTransitionIn)
            {
                this.ButtonTransitionIn.OnTriggerSequence();
            }

            this.ConfirmButton.SetOnClick(() =>
            {
                if (this) // let's ensure the script has not been frozen if the reward is given during a cutscene after the player confirmed
                {
                    confirmClicked = true;
                }
            });

            // Polls once per frame until the click handler sets the flag.
            while (!confirmClicked)
            {
                yield return null;
            }

            // This component or the button may be destroyed while waiting for the click.
            if (!this || !this.ConfirmButton)
            {
                Logger.WarnCh("reward", "Reward effects or Confirm button was destroyed in the middle of the sequence");
                yield break;
            }

            // Clears the handler so later clicks no longer touch this coroutine's flag.
            this.ConfirmButton.SetOnClick(null);

            // Play reverse button transition
            if (this.ButtonTransitionOut)
            {
                this.ButtonTransitionOut.OnTriggerSequence();
                // The button is hidden only after the out-transition finishes.
                this.ButtonTransitionOut.Sequence.OnComplete(() => this.ConfirmButton.gameObject.SetActive(false));
            }
            else
            {
                this.ConfirmButton.gameObject.SetActive(false);
            }
        }

        // Allow for custom reward reveal time and animation sequences
        var cardStackAnimator = rewardGameObject.GetComponent<CardStackAnimator>();
        var sequences = rewardGameObject.GetComponent<RewardSequence>();
        if (cardStackAnimator)
        {
            yield return cardStackAnimator.RunAnimator(reward.Quantity - 1);
        }
        else if (sequences)
        {
            if (sequences.AppearSequence)
            {
                yield return sequences.AppearSequence.PlayYieldable();
            }
        }
        else
        {
            // If we still have a UIAnimSequence on the spawned prefab after instantiation, use it, otherwise wait a constant time
            UIAnimSequence uiAnim = rewardGameObject.GetComponent<UIAnimSequence>();
            if (uiAnim != null)
            {
                yield return uiAnim.PlayYieldable();
            }
            else if (!confirmClicked)
            {
                yield return new WaitForSeconds(3f);
            }
        }

        // OnReward: Fly to UI element
        var currencyReward = reward as CurrencyReward;
        if (currencyReward != null && currencyReward.Currency != null)
        {
            // The base amount is adjusted for the player's level at reward time, and the
            // permanent-buff bonus is computed from that adjusted amount.
            int modifiedRewardAmount = RewardUtil.GetModifiedRewardAmount(currencyReward, playerLevelAtTimeOfReward);
            int bonusAmount = App.Instance.Profile.Buffs.GetPermanentBonusResourceAmount(
                currencyReward.Currency.type,
                modifiedRewardAmount);
            // The animation yields above may have outlived this component, and AddResource would
            // start its coroutine on it.
            if (!this)
            {
                yield break;
            }
            // The trail starts from the spawned reward object, and its target comes from the
            // resource's RewardSetting. The yield ends once the flight tween has started, not when
            // it arrives.
            yield return this.AddResource(new RewardEffectParameters(currencyReward.Currency.type, modifiedRewardAmount, bonusAmount, 0f, 0.65f,
                rewardGameObject ? rewardGameObject.transform as RectTransform : null));
        }

        // A RewardSequence without a DisappearSequence, or autoDisappear false, leaves the clone
        // in place for the caller.
        if (sequences)
        {
            // If we want to do a custom disappear animation
            if (sequences.DisappearSequence && autoDisappear)
            {
                yield return sequences.DisappearSequence.PlayYieldable();
                UnityEngine.Object.DestroyObject(rewardGameObject);
            }
        }
        else if (autoDisappear)
        {
            // Shrinks the clone to zero over 0.25 seconds and destroys it at the end.
            rewardGameObject.transform.DOScale(0f, 0.25f).OnComplete(() =>
            {
                UnityEngine.Object.DestroyObject(rewardGameObject);
            });
            // A destroyed clone tests false, so this waits for the destroy to take effect.
            while (rewardGameObject)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Ends the current type setup so the next AddReward starts by playing setup again.
    /// </summary>
    public IEnumerator Teardown()
    {
        if (this.currentRewardTypeSettings != null)
        {
            // Teardown sequence
            if (this.currentRewardTypeSettings.teardown != null)
            {
                yield return this.currentRewardTypeSettings.teardown.PlayYieldable();
            }
            this.currentRewardTypeSettings = null;
        }
    }

    /// <summary>
    /// Returns the coroutine so callers can yield until the sequence below finishes.
    /// </summary>
    public Coroutine AddResource(RewardEffectParameters rewardEffectParameters)
    {
        return this.StartProfiledCoroutine("AddResource", this.AddResourceSequence(rewardEffectParameters));
    }

    private IEnumerator AddResourceSequence(RewardEffectParameters parameters)
    {
        // An unmapped type, a None type, a missing prefab or a missing endpoint ends silently, and
        // no currency UI event is fired.
        if (parameters.ResourceType == ResourceType.None)
        {
            yield break;
        }

        var setting = this.RewardsMap.GetOrDefault(parameters.ResourceType);
        if (setting == null)
        {
            yield break;
        }

        if (parameters.Origin == null)
        {
            parameters.Origin = setting.Origin;
        }

        if (parameters.Target == null)
        {
            parameters.Target = setting.Target;
        }

        if (setting.VFXTrailPrefab == null || setting.VFXExplodePrefab == null || parameters.Target == null || parameters.Origin == null)
        {
            yield break;
        }

        yield return new WaitForSeconds(parameters.Delay);

        // The trail is parented without keeping world position, then placed at the origin's world
        // position.
        var activeVFX = Instantiate(setting.VFXTrailPrefab, this.transform, false);
        var activeAutoKill = activeVFX.AddComponent<AutoKillParticles>();
        activeVFX.transform.position = parameters.Origin.position;
        // The InQuad ease accelerates toward the target. On arrival it spawns the explosion,
        // optionally fires the UI currency event, plays the sound and stops the trail's auto-kill
        // component.
        var tween = activeVFX.transform.DOMove(parameters.Target.position, parameters.Duration).SetEase(Ease.InQuad).OnComplete(() =>
        {
            this.Explode(setting.VFXExplodePrefab, parameters.Target.position);

            // Fire currency update event
            if (parameters.AutoUpdateUi)
            {
                App.Instance.Profile.EventBus.Fire(new UpdateUICurrencyEvent()
                {
                    resourceType = parameters.ResourceType,
                    delta = parameters.Amount,
                    bonusDelta = parameters.BonusAmount,
                });
            }

            App.Instance.Sound.Play(setting.Sound);
            activeAutoKill.Stop();
        });
        activeEffects.Add(tween);
    }

    /// <summary>
    /// A null prefab does nothing; the explosion is parented under this component and placed at the
    /// given world position.
    /// </summary>
    void Explode(GameObject explodeVFX, Vector3 position)
    {
        if (explodeVFX != null)
        {
            var tempObject = Instantiate(explodeVFX, base.transform, false);
            tempObject.transform.position = position;
            tempObject.AddComponent<AutoKillParticles>();
        }
    }
}
