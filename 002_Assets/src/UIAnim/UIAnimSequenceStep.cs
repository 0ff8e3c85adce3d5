/*
 * Describes one serializable step of a DOTween UI animation and turns it into tweens and timed
 * callbacks on a Sequence supplied by the caller. The SequenceType flags choose which effects the
 * step produces, and one step can combine several of them. CacheStart has to run first. It builds
 * the TransformHelper wrappers and records the target's start position, rotation, scale and
 * alphas, which the tween, prepare and reset paths read back later. PrepSequence prepends
 * callbacks that put targets into their pre-animation state, with steps coordinated through a
 * shared preparedMap. DoSequence adds tweens through AddTween, DoCallbacks inserts instant actions
 * at a given time, and Reset restores the cached values.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

using pelvotro.pangolin.ui.Garage;
using UnityEngine.Assertions;

[Serializable]
public class UIAnimSequenceStep
{
    /// <summary>
    /// Step types that consume Duration. UsesDuration tests SequenceType against this mask, which
    /// holds the same flags as the Duration field's context.
    /// </summary>
    private const SequenceTypes DurationSequenceTypes = SequenceTypes.Fade | SequenceTypes.Fly | SequenceTypes.Move | SequenceTypes.Scale | SequenceTypes.Rotate | SequenceTypes.Animation | SequenceTypes.Wait | SequenceTypes.Shake | SequenceTypes.Punch;

    /// <summary>
    /// The object every effect acts on. RequiresObject needs it for every flag except Wait, Event
    /// and Audio, and DoSequence and DoCallbacks return early without it. PrepSequence and
    /// CacheStart do nothing when it is null.
    /// </summary>
    [ValueContext("SequenceType", typeof(SequenceTypes), ~(SequenceTypes.Wait | SequenceTypes.Event))]
    public GameObject TargetObject;

    /// <summary>
    /// Each member is a distinct bit, so a step can combine types. For example, Fade | Fly is 3 and
    /// runs both effects.
    /// </summary>
    [Flags]
    public enum SequenceTypes
    {
        Fade = 1 << 0,
        Fly = 1 << 1,

        Move = 1 << 2,
        Scale = 1 << 3,
        Rotate = 1 << 4,

        Appear = 1 << 5,
        Disappear = 1 << 6,

        Animation = 1 << 7,
        Sequence = 1 << 8,
        Particle = 1 << 9,
                
        Wait = 1 << 10,
        Event = 1 << 11,
        
        Shake = 1 << 12,
        Punch = 1 << 13,

        ResetPosition = 1 << 14,
        ResetRotation = 1 << 15,
        ResetScale = 1 << 16,

        Audio = 1 <<17,

        SetRenderSides = 1 << 18
    }

    /// <summary>
    /// Combined effect bits. The order of the if-chains in DoCallbacks and DoSequence, not the bit
    /// order, decides the order in which effects are added.
    /// </summary>
    [EnumFlag("Sequence Type")]
    public SequenceTypes SequenceType;

    /// <summary>
    /// InOrFrom tweens from the step's own value (Alpha, Scale, Rotation, the fly offset or the
    /// MoveTarget position) back to the cached start state. OutOrTo tweens from the cached start
    /// state to that value.
    /// </summary>
    public enum MotionTypes
    {
        InOrFrom,
        OutOrTo
    }
    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Fade | SequenceTypes.Fly | SequenceTypes.Move | SequenceTypes.Scale | SequenceTypes.Rotate)]
    public MotionTypes MotionType;

    public enum FlyDirections
    {
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>
    /// Unit vectors indexed by (int)FlyTarget, so their order must match FlyDirections: Left,
    /// Right, Top, Bottom. They are built from Vector2, so z is always 0.
    /// </summary>
    public static readonly Vector3[] TravelDirections = new Vector3[]
    {
        new Vector2(-1, 0),
        new Vector2(1, 0),
        new Vector2(0, 1),
        new Vector2(0, -1)
    };

    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Fly)]
    public FlyDirections FlyTarget;
    /// <summary>
    /// Its position, read through MoveTransform when the step is built, is the far end of a Move.
    /// Without it, MoveTransform reports Vector3.zero.
    /// </summary>
    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Move)]
    public GameObject MoveTarget;

    /// <summary>
    /// Passed to OnTriggerSequence on every UIAnimSequence component of TargetObject.
    /// </summary>
    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Sequence)]
    public string SequenceTag = String.Empty;


    /// <summary>
    /// Seconds per tween. For Animation it is the time over which the whole clip plays, not the
    /// clip's own length.
    /// </summary>
    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Fade | SequenceTypes.Fly | SequenceTypes.Move | SequenceTypes.Scale | SequenceTypes.Rotate | SequenceTypes.Animation | SequenceTypes.Wait | SequenceTypes.Shake | SequenceTypes.Punch)]
    public float Duration = 1;

    /// <summary>
    /// Alpha at the far end of a fade. It is the start value for InOrFrom, the end value for
    /// OutOrTo, and the value PrepSequence presets for InOrFrom.
    /// </summary>
    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Fade)]
    public float Alpha;

    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Rotate)]
    public Vector3 Rotation;

    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Scale)]
    public Vector3 Scale;

    /// <summary>
    /// Chooses whether Shake or Punch acts on position, scale or rotation of the raw Transform.
    /// </summary>
    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Shake | SequenceTypes.Punch)]
    public ControlTypes ControlType;

    public enum ControlTypes
    {
        Position,
        Scale,
        Rotation
    }

    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Shake)]
    public float Strength = 1;

    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Shake | SequenceTypes.Punch)]
    public int Vibrato = 10;

    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Punch)]
    public Vector3 Punch;

    /// <summary>
    /// An int here, passed to DOTween's punch methods as their elasticity argument.
    /// </summary>
    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Punch)]
    public int Elasticity = 1;

    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Shake)]
    public float Randomness = 90;

    /// <summary>
    /// Distance along the chosen direction. It is in anchored-position units for a RectTransform
    /// and local units otherwise, because TransformHelper decides which property moves.
    /// </summary>
    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Fly)]
    public float TravelDistance = 2000;

    /// <summary>
    /// For Fade, the child search includes inactive children (the true argument). For Particle,
    /// GetComponentsInChildren is called without that argument.
    /// </summary>
    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Fade | SequenceTypes.Particle)]
    public bool IncludeChildren = true;

    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Audio)]
    public string Sound;

    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Fade | SequenceTypes.Fly | SequenceTypes.Move | SequenceTypes.Scale | SequenceTypes.Rotate | SequenceTypes.Shake | SequenceTypes.Punch)]
    public Ease Ease = Ease.InOutQuad;

    /// <summary>
    /// Added to each callback's insertion time, but applied only to the first tween a DoSequence
    /// call adds, through ActiveDelay.
    /// </summary>
    [ValueContext("SequenceType", typeof(SequenceTypes), ~SequenceTypes.Wait)]
    public float Delay;

    [Serializable]
    public class EventData
    {
        public UnityEvent Event = null;
    }
    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Event)]
    public EventData Event;

    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.SetRenderSides)]
    [EnumFlag]
    public VehicleMeshFragments.RenderSidesFlags RenderSides;

    /// <summary>
    /// Used by AddTween in place of Ease when Ease is INTERNAL_Custom.
    /// </summary>
    [ValueContext("Ease", typeof(Ease), Ease.INTERNAL_Custom)]
    public AnimationCurve EaseCurve;

    /// <summary>
    /// Decides only how the step's first tween attaches to the sequence. Later tweens from the same
    /// step always join it.
    /// </summary>
    [ValueContext("SequenceType", typeof(SequenceTypes), ~SequenceTypes.Wait)]
    public FlowTypes ContinueType;

    [ValueContext("SequenceType", typeof(SequenceTypes), SequenceTypes.Fade | SequenceTypes.Fly | SequenceTypes.Move | SequenceTypes.Scale | SequenceTypes.Rotate | SequenceTypes.Shake | SequenceTypes.Punch)]
    public bool Loop;

    [Serializable]
    public class LoopSetting
    {
        public LoopType LoopType = LoopType.Restart;
        public int LoopCount = 1;
    }

    /// <summary>
    /// Applied only when Loop is set and LoopCount is above 1. A count of 1 or less leaves the
    /// tween unlooped.
    /// </summary>
    [ValueContext("Loop", true)]
    public LoopSetting LoopSettings;

    /// <summary>
    /// Number of tweens added since the last reset. Zero marks the next tween as the step's first,
    /// which follows ContinueType.
    /// </summary>
    private int TweenSubcount = 0;

    /// <summary>
    /// Delay still owed to the next tween. AddTween consumes it, so only one tween per pass carries
    /// Delay.
    /// </summary>
    private float ActiveDelay = 0;

    public enum FlowTypes
    {
        StartAfterPrevious,
        StartWithPrevious,
    }

    //
    // Transform Helper
    //
    public class TransformHelper
    {
        /// <summary>
        /// A null argument leaves Transform and RectTransform null. Every member then falls back:
        /// getters return zero or one, setters do nothing, and the Do methods return null.
        /// </summary>
        public TransformHelper(GameObject gameObject)
        {
            if (gameObject == null)
                return;

            Transform = gameObject.transform;
            Init();
        }

        public TransformHelper(Transform transform)
        {
            if (transform == null)
                return;

            Transform = transform;
            Init();
        }

        public Transform Transform { get; private set; }

        /// <summary>
        /// Set when the object has a RectTransform. It takes precedence in every member, so UI
        /// elements use anchoredPosition3D rather than localPosition.
        /// </summary>
        public RectTransform RectTransform { get; private set; }


        private void Init()
        {
            RectTransform = Transform.GetComponent<RectTransform>();
        }

        public Vector3 LocalPosition
        {
            // Reads the same property the setter and DoLocalMove write, so cached start values and
            // tweens stay on one coordinate system.
            get { return RectTransform != null ? RectTransform.anchoredPosition3D : Transform != null ? Transform.localPosition : Vector3.zero; }
            set
            {
                if (RectTransform != null)
                    RectTransform.anchoredPosition3D = value;
                else if (Transform != null)
                    Transform.localPosition = value;
            }
        }

        public Vector3 LocalRotation
        {
            // Returns Euler angles as Unity normalizes them, in the 0 to 360 range. A rotation set
            // to (0,0,-90) therefore reads back as (0,0,270).
            get { return RectTransform != null ? RectTransform.localRotation.eulerAngles : Transform != null ? Transform.localRotation.eulerAngles : Vector3.zero; }
            set
            {
                if (RectTransform != null)
                    RectTransform.localRotation = Quaternion.Euler(value);
                else if (Transform != null)
                    Transform.localRotation = Quaternion.Euler(value);
            }
        }

        public Vector3 LocalScale
        {
            // Falls back to Vector3.one, not zero, so a missing transform reports a neutral scale.
            get { return RectTransform != null ? RectTransform.localScale : Transform != null ? Transform.localScale : Vector3.one; }
            set
            {
                if (RectTransform != null)
                    RectTransform.localScale = value;
                else if (Transform != null)
                    Transform.localScale = value;
            }
        }

        /// <summary>
        /// Uses the DOTween shortcut that matches LocalPosition, so a tween and a direct set affect
        /// the same property.
        /// </summary>
        public Tweener DoLocalMove(Vector3 position, float duration)
        {
            if (RectTransform != null)
                return RectTransform.DOAnchorPos3D(position, duration);
            if (Transform != null)
                return Transform.DOLocalMove(position, duration);
            return null;
        }

        public Tweener DoLocalRotate(Vector3 rotation, float duration)
        {
            if (RectTransform != null)
                return RectTransform.DOLocalRotate(rotation, duration);
            if (Transform != null)
                return Transform.DOLocalRotate(rotation, duration);
            return null;
        }

        public Tweener DoScale(Vector3 scale, float duration)
        {
            if (RectTransform != null)
                return RectTransform.DOScale(scale, duration);
            if (Transform != null)
                return Transform.DOScale(scale, duration);
            return null;
        }
    }

    /// <summary>
    /// Inserts each instant effect as a callback at currentPosition plus Delay. Animation is the
    /// exception: it adds a real tween through AddTween. Because this path does not reset
    /// TweenSubcount, whether that tween appends or joins depends on what the step added before.
    /// </summary>
    public void DoCallbacks(Sequence sequence, float currentPosition)
    {
        if (RequiresObject() && TargetObject == null)
            return;

        // Only DoAnimation's tween reads ActiveDelay on this path. The callbacks add Delay
        // directly.
        ActiveDelay = Delay;

        if (HasFlag(SequenceTypes.Appear))
            DoAppear(sequence, currentPosition);

        if (HasFlag(SequenceTypes.Disappear))
            DoDisappear(sequence, currentPosition);

        if (HasFlag(SequenceTypes.ResetPosition))
            DoReset(sequence, currentPosition, ControlTypes.Position);

        if (HasFlag(SequenceTypes.ResetRotation))
            DoReset(sequence, currentPosition, ControlTypes.Rotation);

        if (HasFlag(SequenceTypes.ResetScale))
            DoReset(sequence, currentPosition, ControlTypes.Scale);

        if (HasFlag(SequenceTypes.Sequence))
            DoTriggerSequence(sequence, currentPosition);

        if (HasFlag(SequenceTypes.Event))
            DoEvent(sequence, currentPosition);

        if (HasFlag(SequenceTypes.Animation))
            DoAnimation(sequence, currentPosition);

        if (HasFlag(SequenceTypes.Particle))
            DoParticle(sequence, currentPosition);

        if (HasFlag(SequenceTypes.Audio))
            DoAudio(sequence, currentPosition);

        if (HasFlag(SequenceTypes.SetRenderSides))
            DoSetRenderSides(sequence, currentPosition);
    }

    /// <summary>
    /// Adds the step's timed tweens. For example, Fade | Scale with StartAfterPrevious appends the
    /// first fade tween, then joins the scale tween, so both run together after the previous step.
    /// </summary>
    public void DoSequence(Sequence sequence)
    {
        if (RequiresObject() && TargetObject == null)
        {
            return;
        }

        // Reset here so the first tween of this pass follows ContinueType and receives the delay.
        TweenSubcount = 0;
        ActiveDelay = Delay;

        if (HasFlag(SequenceTypes.Fade))
            DoFade(sequence);

        if (HasFlag(SequenceTypes.Fly))
            DoFly(sequence);

        if (HasFlag(SequenceTypes.Move))
            DoMove(sequence);

        if (HasFlag(SequenceTypes.Scale))
            DoScale(sequence);

        if (HasFlag(SequenceTypes.Rotate))
            DoRotate(sequence);

        if (HasFlag(SequenceTypes.Shake))
            DoShake(sequence);

        if (HasFlag(SequenceTypes.Punch))
            DoPunch(sequence);

        if (HasFlag(SequenceTypes.Wait))
            DoWait(sequence);
    }

    /// <summary>
    /// True when any bit other than Wait, Event and Audio is set. For example, Wait | Audio needs
    /// no target, while Wait | Fade does.
    /// </summary>
    private bool RequiresObject()
    {
        var enumBitList = (int)SequenceType;
        return ((enumBitList & ~(int)(SequenceTypes.Wait | SequenceTypes.Event | SequenceTypes.Audio)) != 0);
    }

    private void DoAudio(Sequence sequence, float currentPosition)
    {
        // App.Instance and its Sound are checked when the callback fires, not when it is inserted.
        sequence.InsertCallback(currentPosition + Delay, () =>
        {
            if (App.Instance != null && App.Instance.Sound != null)
            {
                App.Instance.Sound.Play(Sound);
            }
        });
    }

    private void DoSetRenderSides(Sequence sequence, float currentPosition)
    {
        sequence.InsertCallback(currentPosition + Delay, ()=>
        {
            // The component is looked up when the callback fires, not when it is inserted.
            var settableRenderSides = TargetObject.GetComponent<ISettableRenderSides>();
            settableRenderSides.SetRenderSides(RenderSides);
        });
    }

    /// <summary>
    /// True only when every bit of type is set in SequenceType, so passing a combined mask requires
    /// all of its bits.
    /// </summary>
    private bool HasFlag(SequenceTypes type)
    {
        return (SequenceType & type) == type;
    }

    private void DoEvent(Sequence sequence, float currentPosition)
    {
        sequence.InsertCallback(currentPosition + Delay, () =>
        {
            Event.Event.Invoke();
        });
    }

    /// <summary>
    /// Each callback writes back the value CacheStart recorded for the chosen property.
    /// </summary>
    private void DoReset(Sequence sequence, float currentPosition, ControlTypes position)
    {
        switch (position)
        {
            case ControlTypes.Position:
                sequence.InsertCallback(currentPosition + Delay, () =>
                {
                    TargetTransform.LocalPosition = StartPosition;
                });
                break;
            case ControlTypes.Scale:
                sequence.InsertCallback(currentPosition + Delay, () =>
                {
                    TargetTransform.LocalScale = StartScale;
                });
                break;
            case ControlTypes.Rotation:
                sequence.InsertCallback(currentPosition + Delay, () =>
                {
                    TargetTransform.LocalRotation = StartRotation;
                });
                break;
        }
    }

    /// <summary>
    /// Works on the raw Transform rather than TransformHelper, so on a RectTransform it punches
    /// localPosition. The false argument turns off snapping. The ease set here is set again by
    /// AddTween, which uses EaseCurve when Ease is INTERNAL_Custom.
    /// </summary>
    private void DoPunch(Sequence sequence)
    {
        switch (ControlType)
        {
            case ControlTypes.Position:
                AddTween(sequence, TargetObject.transform.DOPunchPosition(Punch, Duration, Vibrato, Elasticity, false).SetEase(Ease));
                break;
            case ControlTypes.Scale:
                AddTween(sequence, TargetObject.transform.DOPunchScale(Punch, Duration, Vibrato, Elasticity).SetEase(Ease));
                break;
            case ControlTypes.Rotation:
                AddTween(sequence, TargetObject.transform.DOPunchRotation(Punch, Duration, Vibrato, Elasticity).SetEase(Ease));
                break;
        }
    }

    /// <summary>
    /// Shake passes no ease itself. AddTween applies Ease or EaseCurve, and the false argument
    /// turns off snapping for position.
    /// </summary>
    private void DoShake(Sequence sequence)
    {
        switch (ControlType)
        {
            case ControlTypes.Position:
                AddTween(sequence, TargetObject.transform.DOShakePosition(Duration, Strength, Vibrato, Randomness, false));
                break;
            case ControlTypes.Scale:
                AddTween(sequence, TargetObject.transform.DOShakeScale(Duration, Strength, Vibrato, Randomness));
                break;
            case ControlTypes.Rotation:
                AddTween(sequence, TargetObject.transform.DOShakeRotation(Duration, Strength, Vibrato, Randomness));
                break;
        }
    }

    private void DoParticle(Sequence sequence, float currentPosition)
    {
        // The components are collected when the sequence is built, so systems added later are not
        // played.
        var particles = IncludeChildren ? TargetObject.GetComponentsInChildren<ParticleSystem>() : TargetObject.GetComponents<ParticleSystem>();
        for (int i = 0; i < particles.Length; i++)
        {
            var particle = particles[i];
            // particle is a fresh local on each iteration, so each callback plays its own system.
            sequence.InsertCallback(currentPosition + Delay, () =>
            {
                particle.Play();
            });
        }
    }

    /// <summary>
    /// For example, InOrFrom with Scale (0,0,0) and a start scale of (1,1,1) grows the target from
    /// zero to one. OutOrTo shrinks it from one to zero.
    /// </summary>
    private void DoScale(Sequence sequence)
    {
        switch (MotionType)
        {
            case MotionTypes.InOrFrom:
                AddTween(sequence, TargetTransform.DoScale(StartScale, Duration).ChangeStartValue(Scale));
                break;
            case MotionTypes.OutOrTo:
                AddTween(sequence, TargetTransform.DoScale(Scale, Duration).ChangeStartValue(StartScale));
                break;
        }
    }

    private void DoRotate(Sequence sequence)
    {
        switch (MotionType)
        {
            case MotionTypes.InOrFrom:
                AddTween(sequence, TargetTransform.DoLocalRotate(StartRotation, Duration).ChangeStartValue(Rotation));
                break;
            case MotionTypes.OutOrTo:
                AddTween(sequence, TargetTransform.DoLocalRotate(Rotation, Duration).ChangeStartValue(StartRotation));
                break;
        }
    }

    private void DoMove(Sequence sequence)
    {
        // Read at build time, so later moves of MoveTarget do not change a tween that is already
        // built.
        var targetPosition = MoveTransform.LocalPosition;
        switch (MotionType)
        {
            case MotionTypes.InOrFrom:
                AddTween(sequence, TargetTransform.DoLocalMove(StartPosition, Duration).ChangeStartValue(targetPosition));
                break;
            case MotionTypes.OutOrTo:
                AddTween(sequence, TargetTransform.DoLocalMove(targetPosition, Duration).ChangeStartValue(StartPosition));
                break;
        }
    }

    /// <summary>
    /// Tweens a throwaway local from 0 to 1 over Duration only to take up time in the sequence.
    /// Ease is skipped, but delay, loops and ContinueType still apply.
    /// </summary>
    private void DoWait(Sequence sequence)
    {
        float time = 0;
        AddTween(sequence, DOTween.To(() => time, (v) => { time = v; }, 1, Duration), setEase: false);
    }

    private void DoTriggerSequence(Sequence sequence, float currentPosition)
    {
        var otherSeqs = TargetObject.GetComponents<UIAnimSequence>();
        for (int i = 0; i < otherSeqs.Length; i++)
        {
            var otherSeq = otherSeqs[i];
            sequence.InsertCallback(currentPosition + Delay, () =>
            {
                otherSeq.OnTriggerSequence(SequenceTag);
            });
        }
    }

    /// <summary>
    /// Plays the Animation component's default clip by sampling it on every tween update. Time
    /// rises from 0 to clip.length over Duration, so a 2 s clip with Duration 1 plays at double
    /// speed. No tween is added when the component or the clip is missing.
    /// </summary>
    private void DoAnimation(Sequence sequence, float currentPosition)
    {
        var animComp = TargetObject.GetComponent<Animation>();
        if (animComp == null)
            return;

        var clip = animComp.clip;
        if (clip == null)
            return;

        float time = 0;
        AddTween(sequence, DOTween.To(() => time, (v) =>
        {
            time = v;
            clip.SampleAnimation(animComp.gameObject, time);
        }, clip.length, Duration));
    }

    private void DoDisappear(Sequence sequence, float currentPosition)
    {
        sequence.InsertCallback(currentPosition + Delay, () =>
        {
            TargetObject.SetActive(false);
        });
    }

    private void DoAppear(Sequence sequence, float currentPosition)
    {
        sequence.InsertCallback(currentPosition + Delay, () =>
        {
            TargetObject.SetActive(true);
        });
    }

    private void DoFade(Sequence sequence)
    {
        // A CanvasGroup on the target wins over Graphics. Its start alpha is read from
        // StartAlphas, which CacheStart fills only when Fade is set.
        var canvas = TargetObject.GetComponent<CanvasGroup>();
        if (canvas != null)
        {
            var canvasAlpha = StartAlphas[canvas];
            switch (MotionType)
            {
                case MotionTypes.InOrFrom:
                    AddTween(sequence, canvas.DOFade(canvasAlpha, Duration).ChangeStartValue(Alpha));
                    break;
                case MotionTypes.OutOrTo:
                    AddTween(sequence, canvas.DOFade(Alpha, Duration).ChangeStartValue(canvasAlpha));
                    break;
            }
        }
        else
        {
            var graphics = IncludeChildren ? TargetObject.GetComponentsInChildren<Graphic>(true) : TargetObject.GetComponents<Graphic>();
            for (int i = 0; i < graphics.Length; i++)
            {
                var graphic = graphics[i];
                // Graphics with no cached alpha, such as ones added after CacheStart, are left
                // alone.
                if (!StartAlphas.ContainsKey(graphic))
                    continue;

                var graphicAlpha = StartAlphas[graphic];
                // Only alpha is tweened. RGB is copied from the current color, so both ends keep
                // it.
                var targetColor = graphic.color;
                var fromColor = targetColor;
                switch (MotionType)
                {
                    case MotionTypes.InOrFrom:
                        targetColor.a = graphicAlpha;
                        fromColor.a = Alpha;
                        break;
                    case MotionTypes.OutOrTo:
                        targetColor.a = Alpha;
                        fromColor.a = graphicAlpha;
                        break;
                }
                // Each graphic gets its own tween. The first follows ContinueType and the rest
                // join it, so all graphics fade together.
                AddTween(sequence, graphic.DOColor(targetColor, Duration).ChangeStartValue(fromColor));
            }
        }
    }

    private void DoFly(Sequence sequence)
    {
        // Offset from the cached start. For example, StartPosition (100,50,0) with Left and
        // TravelDistance 2000 gives (-1900,50,0).
        var fromVector = StartPosition + TravelDirections[(int)FlyTarget] * TravelDistance;
        switch (MotionType)
        {
            case MotionTypes.InOrFrom:
                // The ease is set directly from Ease and AddTween's ease step is skipped, so
                // EaseCurve is not applied to Fly.
                AddTween(sequence, TargetTransform.DoLocalMove(StartPosition, Duration).SetEase(Ease).ChangeStartValue(fromVector), setEase: false);
                break;
            case MotionTypes.OutOrTo:
                AddTween(sequence, TargetTransform.DoLocalMove(fromVector, Duration).SetEase(Ease).ChangeStartValue(StartPosition), setEase: false);
                break;
        }
    }

    /// <summary>
    /// Applies the shared settings in a fixed order (pending delay, ease, loops), then places the
    /// tween in the sequence. Each flag lets a caller skip the step it has already handled.
    /// </summary>
    private void AddTween(Sequence sequence, Tweener tween, bool setEase = true, bool setDelay = true, bool setLoops = true)
    {
        if (setDelay)
        {
            tween.SetDelay(ActiveDelay);
            // Cleared so the step's other tweens, which join the first, start together with it
            // instead of each being delayed again.
            ActiveDelay = 0;
        }

        if (setEase)
        {
            if (Ease == Ease.INTERNAL_Custom)
            {
                tween.SetEase(EaseCurve);
            }
            else
            {
                tween.SetEase(Ease);
            }
        }

        if (setLoops)
        {
            if (Loop && LoopSettings != null && LoopSettings.LoopCount > 1)
            {
                tween.SetLoops(LoopSettings.LoopCount, LoopSettings.LoopType);
            }
        }

        // Only the step's first tween uses ContinueType. Every later one joins, so one step's
        // effects run in parallel.
        if (TweenSubcount == 0)
        {
            switch (ContinueType)
            {
                case FlowTypes.StartAfterPrevious:
                    sequence.Append(tween);
                    break;
                case FlowTypes.StartWithPrevious:
                    sequence.Join(tween);
                    break;
            }
        }
        else
        {
            sequence.Join(tween);
        }
        ++TweenSubcount;
    }

    /// <summary>
    /// Prepends callbacks that put the target into its pre-animation state when the sequence
    /// starts. preparedMap is shared across the steps being prepared: once an object carries a
    /// property flag, later steps skip that property, so the first step to prepare it decides the
    /// start value. A step that prepends anything is added to resetsTime when a set is given. It
    /// reads TargetTransform, so CacheStart must have run.
    /// </summary>
    public void PrepSequence(Sequence sequence, Dictionary<object, UIAnimSequence.PreparedFlags> preparedMap, HashSet<UIAnimSequenceStep> resetsTime)
    {
        if (TargetObject == null)
        {
            return;
        }

        if (HasFlag(SequenceTypes.Appear))
        {
            // Appear presets the object inactive and Disappear presets it active, so the later
            // callback flips it.
            PrepareActive(TargetObject, false, sequence, preparedMap, resetsTime);
        }

        if (HasFlag(SequenceTypes.Disappear))
        {
            PrepareActive(TargetObject, true, sequence, preparedMap, resetsTime);
        }

        if (HasFlag(SequenceTypes.Fade))
        {
            PrepareFade(TargetObject, sequence, preparedMap, resetsTime);
        }

        if (HasFlag(SequenceTypes.Fly))
        {
            switch (MotionType)
            {
                case MotionTypes.InOrFrom:
                    // Starts the target away from its spot: current position plus the offset. For
                    // example, (0,0,0) plus Right times 2000 gives (2000,0,0). It uses the
                    // position at prepare time, not StartPosition.
                    PreparePosition(TargetObject, TargetTransform.LocalPosition + TravelDirections[(int)FlyTarget] * TravelDistance, sequence, preparedMap, resetsTime);
                    break;
                case MotionTypes.OutOrTo:
                    PreparePosition(TargetObject, TargetTransform.LocalPosition, sequence, preparedMap, resetsTime);
                    break;
            }
        }

        if (HasFlag(SequenceTypes.Move))
        {
            switch (MotionType)
            {
                case MotionTypes.InOrFrom:
                    PreparePosition(TargetObject, MoveTransform.LocalPosition, sequence, preparedMap, resetsTime);
                    break;
                case MotionTypes.OutOrTo:
                    PreparePosition(TargetObject, TargetTransform.LocalPosition, sequence, preparedMap, resetsTime);
                    break;
            }
        }

        if (HasFlag(SequenceTypes.Scale))
        {
            switch (MotionType)
            {
                case MotionTypes.InOrFrom:
                    // InOrFrom presets the step's Scale. OutOrTo pins the current scale so an
                    // earlier run's end value does not carry over.
                    PrepareScale(TargetObject, Scale, sequence, preparedMap, resetsTime);
                    break;
                case MotionTypes.OutOrTo:
                    PrepareScale(TargetObject, TargetTransform.LocalScale, sequence, preparedMap, resetsTime);
                    break;
            }
        }

        if (HasFlag(SequenceTypes.Rotate))
        {
            switch (MotionType)
            {
                case MotionTypes.InOrFrom:
                    PrepareRotation(TargetObject, Rotation, sequence, preparedMap, resetsTime);
                    break;
                case MotionTypes.OutOrTo:
                    PrepareRotation(TargetObject, TargetTransform.LocalRotation, sequence, preparedMap, resetsTime);
                    break;
            }
        }
    }

    /// <summary>
    /// Returns true when obj already has any bit of flags in the map. Otherwise it adds a None
    /// entry if one is missing, so the callers' |= has a key to update.
    /// </summary>
    private bool CheckFlags(object obj, Dictionary<object, UIAnimSequence.PreparedFlags> preparedMap, UIAnimSequence.PreparedFlags flags)
    {
        if (preparedMap.ContainsKey(obj))
        {
            if ((preparedMap[obj] & flags) != 0)
                return true;
        }
        else
        {
            preparedMap[obj] = UIAnimSequence.PreparedFlags.None;
        }
        return false;
    }

    private void PrepareFade(GameObject obj, Sequence sequence, Dictionary<object, UIAnimSequence.PreparedFlags> preparedMap, HashSet<UIAnimSequenceStep> resetsTime)
    {
        if (obj == null)
            return;

        var canvas = obj.GetComponent<CanvasGroup>();
        if (canvas != null)
        {
            if (!CheckFlags(canvas, preparedMap, UIAnimSequence.PreparedFlags.Alpha))
            {
                // Only InOrFrom needs a preset alpha. OutOrTo still marks the object, so a later
                // InOrFrom step on it will not preset it.
                if (MotionType == MotionTypes.InOrFrom)
                {
                    sequence.PrependCallback(() =>
                    {
                        canvas.alpha = Alpha;
                    });
                    if (resetsTime != null) resetsTime.Add(this);
                }
                preparedMap[canvas] |= UIAnimSequence.PreparedFlags.Alpha;
            }
        }
        else
        {
            var graphics = IncludeChildren ? obj.GetComponentsInChildren<Graphic>(true) : obj.GetComponents<Graphic>();
            for (int i = 0; i < graphics.Length; i++)
            {
                var graphic = graphics[i];
                if (!CheckFlags(graphic, preparedMap, UIAnimSequence.PreparedFlags.Alpha))
                {
                    if (MotionType == MotionTypes.InOrFrom)
                    {
                        sequence.PrependCallback(() =>
                        {
                            // RGB is read when the callback fires, so only alpha is forced.
                            graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, Alpha);
                        });
                        if (resetsTime != null) resetsTime.Add(this);
                    }
                    preparedMap[graphic] |= UIAnimSequence.PreparedFlags.Alpha;
                }
            }
        }
    }

    private void PreparePosition(GameObject obj, Vector3 position, Sequence sequence, Dictionary<object, UIAnimSequence.PreparedFlags> preparedMap, HashSet<UIAnimSequenceStep> resetsTime)
    {
        if (obj == null)
            return;

        // obj is only the map key. The callback writes through TargetTransform, the step's own
        // target.
        if (!CheckFlags(obj, preparedMap, UIAnimSequence.PreparedFlags.Position))
        {
            sequence.PrependCallback(()=>
            {
                TargetTransform.LocalPosition = position;
            });
            if (resetsTime != null) resetsTime.Add(this);
            preparedMap[obj] |= UIAnimSequence.PreparedFlags.Position;
        }
    }

    private void PrepareRotation(GameObject obj, Vector3 rotation, Sequence sequence, Dictionary<object, UIAnimSequence.PreparedFlags> preparedMap, HashSet<UIAnimSequenceStep> resetsTime)
    {
        if (obj == null)
            return;

        if (!CheckFlags(obj, preparedMap, UIAnimSequence.PreparedFlags.Rotation))
        {
            sequence.PrependCallback(() =>
            {
                TargetTransform.LocalRotation = rotation;
            });
            if (resetsTime != null) resetsTime.Add(this);
            preparedMap[obj] |= UIAnimSequence.PreparedFlags.Rotation;
        }
    }

    private void PrepareScale(GameObject obj, Vector3 scale, Sequence sequence, Dictionary<object, UIAnimSequence.PreparedFlags> preparedMap, HashSet<UIAnimSequenceStep> resetsTime)
    {
        if (obj == null)
            return;

        if (!CheckFlags(obj, preparedMap, UIAnimSequence.PreparedFlags.Scale))
        {
            sequence.PrependCallback(() =>
            {
                TargetTransform.LocalScale = scale;
            });
            if (resetsTime != null) resetsTime.Add(this);
            preparedMap[obj] |= UIAnimSequence.PreparedFlags.Scale;
        }
    }


    private void PrepareActive(GameObject obj, bool active, Sequence sequence, Dictionary<object, UIAnimSequence.PreparedFlags> preparedMap, HashSet<UIAnimSequenceStep> resetsTime)
    {
        if (obj == null)
            return;

        if (!CheckFlags(obj, preparedMap, UIAnimSequence.PreparedFlags.Active))
        {
            sequence.PrependCallback(() =>
            {
                obj.SetActive(active);
            });
            if (resetsTime != null) resetsTime.Add(this);
            preparedMap[obj] |= UIAnimSequence.PreparedFlags.Active;
        }
    }

    /// <summary>
    /// Restores the values CacheStart recorded and then clears the cached alphas. CacheStart has to
    /// run again before another Fade is built, because DoFade reads its start alphas from
    /// StartAlphas.
    /// </summary>
    public void Reset()
    {
        TweenSubcount = 0;
        ActiveDelay = 0;

        if (TargetTransform != null)
        {
            TargetTransform.LocalPosition = StartPosition;
            TargetTransform.LocalRotation = StartRotation;
            TargetTransform.LocalScale = StartScale;
        }

        // Keys are either CanvasGroup or Graphic, so each kind restores its alpha through the
        // matching property. Graphics keep their current RGB.
        foreach (var kv in StartAlphas)
        {
            if (kv.Key is CanvasGroup)
            {
                var cg = kv.Key as CanvasGroup;
                cg.alpha = kv.Value;
            }
            else if (kv.Key is Graphic)
            {
                var gr = kv.Key as Graphic;
                var col = gr.color;
                col.a = kv.Value;
                gr.color = col;
            }
        }
        StartAlphas.Clear();
    }

    /// <summary>
    /// Built by CacheStart. Until then it is null, and Reset skips the transform restore.
    /// </summary>
    public TransformHelper TargetTransform { get; private set; }
    public TransformHelper MoveTransform { get; private set; }

    private Vector3 StartPosition;
    private Vector3 StartRotation;
    private Vector3 StartScale;
    /// <summary>
    /// Keys are CanvasGroup or Graphic components and values are their alpha at CacheStart. The map
    /// holds one CanvasGroup entry or one entry per Graphic, never both.
    /// </summary>
    private Dictionary<object, float> StartAlphas = new Dictionary<object, float>();

    /// <summary>
    /// Records the state the step animates from or back to, and must run before PrepSequence,
    /// DoSequence or DoCallbacks. With a null TargetObject it returns early and the previous cache
    /// stays as it was.
    /// </summary>
    public void CacheStart()
    {
        if (TargetObject == null)
            return;

        TweenSubcount = 0;
        ActiveDelay = 0;

        TargetTransform = new TransformHelper(TargetObject);
        MoveTransform = new TransformHelper(MoveTarget);

        StartPosition = TargetTransform.LocalPosition;
        StartRotation = TargetTransform.LocalRotation;
        StartScale = TargetTransform.LocalScale;

        // Cleared first because Add throws on a key that is already present.
        StartAlphas.Clear();
        if (HasFlag(SequenceTypes.Fade))
        {
            var canvas = TargetObject.GetComponent<CanvasGroup>();
            if (canvas != null)
            {
                StartAlphas.Add(canvas, canvas.alpha);
            }
            else
            {
                var graphics = IncludeChildren ? TargetObject.GetComponentsInChildren<Graphic>(true) : TargetObject.GetComponents<Graphic>();
                foreach (var graphic in graphics)
                    StartAlphas.Add(graphic, graphic.color.a);
            }
        }
    }

    /// <summary>
    /// True when any duration-consuming bit is set. For example, Appear | Fade counts even though
    /// Appear alone does not.
    /// </summary>
    public bool UsesDuration()
    {
        return (SequenceType & DurationSequenceTypes) != 0;
    }

    /// <summary>
    /// Builds a label from the flags' ToString plus the target. For example, "Fade, Move
    /// \"Panel\"", or "Fade MISSING TARGET" without a target, and plain "Wait" for steps that need
    /// no object.
    /// </summary>
    public string GetShortText()
    {
        return SequenceType + (RequiresObject() ? (TargetObject ? " \"" + TargetObject.name + "\"" : " MISSING TARGET") : string.Empty);
    }
}
