/*
 * Builds a DOTween Sequence from a list of steps and plays it when the component starts, is
 * enabled, is clicked, or is triggered by tag, as ActivationStyle selects. Every path goes through
 * StartSequence. It caches each step's start state once. Then it either replays the sequence it
 * already built, or builds one: each step preps and appends its tweens, step callbacks are placed
 * at group time offsets, audio callbacks are inserted, and the start and complete events are
 * wired. PreparedMap is the one dictionary handed to every step's PrepSequence during a build.
 * Reset drops the built sequence and cache so the next start rebuilds everything.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using Fabric;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIAnimSequence : MonoBehaviour, IPointerClickHandler
{
	/// <summary>
	/// Start, OnEnable and OnPointerClick each call StartSequence only when this style matches.
	/// None leaves playback to explicit calls such as PlaySequence or PlayYieldable.
	/// </summary>
	public enum ActivationStyles
	{
		OnStart, // After awake
		OnEnable, // When we are enabled, ie show UI
		OnClick, // When we are clicked
		None // nothing happens
	}

	/// <summary>
	/// Values are distinct powers of two so they can be OR-combined. PreparedMap stores these per
	/// object.
	/// </summary>
	[Flags]
	public enum PreparedFlags
	{
		None=0,
		Position=1,
		Rotation=2,
		Scale=4,
		Active=8,
		Alpha=16
	}

	[Serializable]
	public class SequenceEvents
	{
		public UnityEvent OnSequenceStart;
		public UnityEvent OnSequenceComplete;
	}

	[Serializable]
	public class AudioEvent
	{
		/// <summary>
		/// Audio delays add up in list order: delays 0.5 then 0.25 put the callbacks at 0.5 and
		/// 0.75 seconds.
		/// </summary>
		public float Delay = 0.0f;
		public String Event;
	}
	public Sequence Sequence{get; private set;}

	public ActivationStyles ActivationStyle = ActivationStyles.OnEnable;
    public string SequenceTag = string.Empty;
    public bool ActivateOnBegin = true;
    public bool AllowPlaybackRetrigger = true;

	public int Loops = 1;
	public LoopType LoopType;
	public bool DisableOnComplete = false;

	public float Delay = 0;
	public SequenceEvents Events = new SequenceEvents();

	public UpdateType UpdateType;
	public bool IsIndependentUpdate;

    public List<UIAnimSequenceStep> Steps = new List<UIAnimSequenceStep>();
	public List<AudioEvent> AudioSteps = new List<AudioEvent>();

	/// <summary>
	/// Keeps Cache from calling CacheStart more than once per step; only Reset clears it.
	/// </summary>
	private bool IsCached = false;
	
	/// <summary>
	/// Results are discarded; use PlaySequence to learn which components actually started.
	/// </summary>
	public static void OnTriggerSequence(GameObject obj, string tag)
	{
		UIAnimSequence[] sequences = obj.GetComponents<UIAnimSequence>();
		foreach(var sequence in sequences)
		{
			sequence.OnTriggerSequence(tag);
		}
	}

	private Dictionary<object, PreparedFlags> PreparedMap = new Dictionary<object, PreparedFlags>();
	/// <summary>
	/// Called from Start, OnEnable and StartSequence, so whichever runs first records the steps'
	/// start state.
	/// </summary>
	public void Cache()
	{
		if(IsCached == false)
		{
			Steps.ForEach(step =>
				{
					step.CacheStart();
				});

			IsCached = true;
		}
	}

	protected void Start()
	{
		this.Cache();

		if(this.ActivationStyle == ActivationStyles.OnStart)
		{
			StartSequence();
		}
	}

	/// <summary>
	/// Returns only components whose SequenceTag equals the tag exactly and whose StartSequence
	/// returned a sequence. The default tag matches components whose SequenceTag was left at its
	/// default.
	/// </summary>
	public static List<UIAnimSequence> PlaySequence(GameObject gameObject, string sequenceTag = "")
	{
		var sequences = gameObject.GetComponents<UIAnimSequence>();
		var activated = new List<UIAnimSequence>();
		foreach(var sequence in sequences)
		{
			if(sequence.OnTriggerSequence(sequenceTag) != null)				
			{
				activated.Add(sequence);
			}
		}
		return activated;
	}
	
    protected void OnEnable()
	{
		this.Cache();

		if(this.ActivationStyle == ActivationStyles.OnEnable)
		{
			StartSequence();
		}
	}

    public void OnPointerClick(PointerEventData eventData)
    {
        if(this.ActivationStyle == ActivationStyles.OnClick)
        {
            StartSequence();
        }
    }

    /// <summary>
    /// Builds or restarts the sequence, then jumps it to its end. With the default argument, the
    /// object is left inactive.
    /// </summary>
    public void PreloadSequence(bool deactivateAfter = true)
    {
        this.StartSequence();
        this.Sequence.Complete();
        this.gameObject.SetActive(!deactivateAfter);
    }

    public Sequence OnTriggerSequence(string tag)
    {
        if(SequenceTag == tag)
        {
            return StartSequence();
        }

        return null;
    }

    /// <summary>
    /// Starts regardless of SequenceTag.
    /// </summary>
    public Sequence OnTriggerSequence(HashSet<UIAnimSequenceStep> resetsTime = null)
    {
        return StartSequence();
    }

    /// <summary>
    /// If StartSequence returns null, for example when a retrigger is blocked, the yield
    /// instruction finishes immediately.
    /// </summary>
    public UIAnimSequenceYieldInstruction PlayYieldable()
    {
        return new UIAnimSequenceYieldInstruction(this.StartSequence());
    }

	Sequence StartSequence(HashSet<UIAnimSequenceStep> resetsTime = null)
	{
		this.Cache();

        // Sanity check, everything was destroyed - just return
        if(this == null)
        {
            return null;
        }

        // A null return here tells PlaySequence that this component was not activated.
        if(this.AllowPlaybackRetrigger == false && Sequence != null && Sequence.IsPlaying())
        {
            // Ignore retriggers until we have finished playing
            return null;
        }

        // SetActive(true) runs OnEnable synchronously. With the OnEnable style, that nested call
        // may build and play the sequence before this call continues.
        if(this.ActivateOnBegin == true && this.gameObject.activeSelf == false)
        {
            this.gameObject.SetActive(true);
        }

        // The sequence survives completion because auto-kill is off, so it can be replayed without
        // being rebuilt.
        if(Sequence != null)
        {
            // Sequence already made, just replay!
            if(Sequence.IsPlaying())
            {
                // Completing with callbacks first lets OnComplete listeners, such as the
                // DisableOnComplete handler, fire for the interrupted run.
                Sequence.Complete(true);
            }

            Sequence.Restart(true);
        }
        else
        {
            // Auto-kill is disabled so the replay branch above can reuse this sequence after it
            // completes.
            Sequence = DOTween.Sequence().SetAutoKill(false);

            if(this.DisableOnComplete)
            {
                Events.OnSequenceComplete.AddListener(() =>
                    {
                        this.gameObject.SetActive(false);
                    });
            }

            // Steps prep and append in list order, so the list order decides the order of the
            // tweens in the sequence.
            for(int i=0 ; i<this.Steps.Count ; i++)
            {
                var step = this.Steps[i];

                step.PrepSequence(Sequence, this.PreparedMap, resetsTime);
                step.DoSequence(Sequence);
            }

            // This is to make callbacks sequence with the last sequence
            int lastGroupStartIndex = 0;
            float startTimeOffset = 0f;
            for (int i = 0; i < Steps.Count; i++)
            {
                var step = Steps[i];

                // Group animations together (animations that should play all at the same time)
                // Only do this for: not first step ever, and currents play style is after previous
                if (i > 0 && step.ContinueType == AnimationTimingType.AfterPrevious)
                {
                    // Calculate proper start time offset for the animation group, use max animation length
                    float maxGroupDuration = 0f;
                    for (int k = lastGroupStartIndex; k < i; ++k)
                    {
                        UIAnimSequenceStep groupAnim = Steps[k];
                        float onlyAnimDuration = groupAnim.Delay;
                        if (groupAnim.UsesDuration())
                        {
                            // Consider number of loops when adding to duration
                            int loopCount = groupAnim.Loop && groupAnim.LoopSettings != null ? Mathf.Max(1, groupAnim.LoopSettings.LoopCount) : 1;
                            float loopedDuration = groupAnim.Duration * loopCount;
                            onlyAnimDuration += loopedDuration;
                        }

                        if (onlyAnimDuration > maxGroupDuration)
                        {
                            maxGroupDuration = onlyAnimDuration;
                        }
                    }

                    // Set the next start time offset
                    startTimeOffset += maxGroupDuration;
                    lastGroupStartIndex = i;
                }

                // Every step gets its callbacks, including the first at offset 0. Steps with other
                // timing types share the current group's offset.
                step.DoCallbacks(Sequence, startTimeOffset);
            }

			if(AudioSteps.Count > 0)
			{
				float currentTime = 0f;
				foreach(var audioStep in AudioSteps)
				{
					currentTime += audioStep.Delay;
					Debug.Log("\t\t" + currentTime.ToString("0.000") + "\t" + audioStep.Event);

					// The foreach variable is a fresh variable on each iteration, so each callback
					// plays its own event.
					Sequence.InsertCallback(currentTime, () => { 
                        // Plays through the app's sound system when it exists; otherwise, only in
                        // the editor, posts through EventManager; else nothing plays.
                        if(App.Instance != null && App.Instance.Sound != null)
                        {
    						App.Instance.Sound.Play(audioStep.Event);
                        }
                        else if(Application.isEditor && EventManager.Instance)
                        {
                            EventManager.Instance.PostEvent(audioStep.Event);
							Debug.Log("\t\t" + Time.time.ToString("0.000") + "\t" + audioStep.Event);                            
                        }
					});
				}
			}
		

			Sequence.SetLoops(Loops, LoopType);
			Sequence.SetDelay(Delay);
			Sequence.SetUpdate(UpdateType, IsIndependentUpdate);

			// Invoke reads the current listeners, so listeners added to Events after the build
			// still fire.
			Sequence.OnStart(() => 
				{
					Events.OnSequenceStart.Invoke();
				});

			Sequence.OnComplete(() => 
				{	
					Events.OnSequenceComplete.Invoke();
				});

			// Outside play mode the sequence is only positioned at its start, for preview, and is
			// not played.
			if(Application.isPlaying)
			{
				Sequence.Play();
			}
			else
			{
				// In editor preview sequence so I can see how it looks at the component inspector level...
				Sequence.fullPosition = 0;
			}
		}

		return Sequence;
	}

    /// <summary>
    /// Does nothing until the first StartSequence has built a sequence.
    /// </summary>
    public void SetPosition(float position)
    {
        if(this.Sequence != null)
        {
            this.Sequence.fullPosition = position;
        }
    }

    public bool IsPlaying()
    {
        return this.Sequence != null && this.Sequence.IsPlaying();
    }
    
	/// <summary>
	/// With the default, OnComplete fires, so DisableOnComplete and the pooled release still run.
	/// </summary>
	public void Skip(bool withCallbacks=true)
	{
		if(Sequence != null)
		{
			Sequence.Complete(withCallbacks);
		}
	}

	/// <summary>
	/// Does nothing if nothing was built. Otherwise the next StartSequence re-caches step start
	/// states and rebuilds the sequence from scratch.
	/// </summary>
	public void Reset()
	{
		if(Sequence != null)
		{
			Sequence = null;
			this.PreparedMap = new Dictionary<object, PreparedFlags>();

			this.Steps.ForEach(s => { s.Reset(); });
			this.IsCached = false;
		}
	}
}
