using System.Collections;
using pelvotro.pangolin.config;
using pelvotro.unityui;
using pelvotro.utils;
using UnityEngine;

/// <summary>
/// The game's dialogs, menus and HUDs. TransitionIn plays when the dialog opens or comes back to the top,
/// TransitionOut when it closes or hides under another dialog. It knows the RootUI it was added to, and
/// closes on the back key or a tap on the background where CanCloseFromEscKey allows. A dialog that names
/// its AppViewName is tracked as an app view each time it is shown.
/// </summary>
public class BaseDialog : SABaseDialog
{
    public UIAnimSequence TransitionIn;
    public UIAnimSequence TransitionOut;

    // The UI state the game is in while this dialog is the current one.
    public UIStates UIState = UIStates.None;

    private Coroutine transition;

    public RootUI RootUI { get; private set; }

    // The dialog's own canvas group (e.g. to stop taps while it waits on something).
    public CanvasGroup CanvasGroup
    {
        get
        {
            CanvasGroup group = GetComponent<CanvasGroup>();
            return group != null ? group : gameObject.AddComponent<CanvasGroup>();
        }
    }

    protected GameObjectPool Pool
    {
        get { return RootUI != null ? RootUI.Pool : null; }
    }

    public bool IsTransitioning
    {
        get { return (TransitionIn != null && TransitionIn.IsPlaying()) || (TransitionOut != null && TransitionOut.IsPlaying()); }
    }

    protected virtual bool CanCloseFromEscKey
    {
        get { return false; }
    }

    protected virtual string AppViewName
    {
        get { return null; }
    }

    public virtual void Init(RootUI rootUI)
    {
        RootUI = rootUI;
    }

    protected virtual void Awake()
    {
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void Start()
    {
        TrackAppView();
        PlayTransition(TransitionInTask());
    }

    protected virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseFromEscKey();
        }
    }

    protected virtual void OnDestroy()
    {
    }

    public override bool IsTransitionActive()
    {
        return IsTransitioning;
    }

    public virtual void CloseFromEscKey()
    {
        if (CanCloseFromEscKey && RootUI != null && RootUI.Dialogs.CurrentDialog == this)
        {
            Close();
        }
    }

    public override void CloseFromBackground()
    {
        if (CanCloseFromEscKey)
        {
            Close();
        }
    }

    public override void MovedToDialogQueue(bool playTransition = true)
    {
        if (playTransition && gameObject.activeInHierarchy)
        {
            PlayTransition(HideTask());
        }
    }

    public override void MovedDialogToTop(bool playTransition = true)
    {
        base.MovedDialogToTop(playTransition);
        TrackAppView();
        if (playTransition)
        {
            PlayTransition(TransitionInTask());
        }
    }

    protected virtual void OnTransitionInComplete()
    {
    }

    protected override IEnumerator TransitionOutTask()
    {
        if (TransitionIn != null && TransitionIn.IsPlaying())
        {
            TransitionIn.Skip();
        }

        if (TransitionOut != null)
        {
            TransitionOut.OnTriggerSequence();
            while (TransitionOut != null && TransitionOut.IsPlaying())
            {
                yield return null;
            }
        }
    }

    private void TrackAppView()
    {
        if (!string.IsNullOrEmpty(AppViewName))
        {
            PangolinAnalytics.TrackAppView(AppViewName);
        }
    }

    private void PlayTransition(IEnumerator task)
    {
        if (transition != null)
        {
            StopCoroutine(transition);
        }
        transition = StartCoroutine(task);
    }

    private IEnumerator TransitionInTask()
    {
        if (TransitionIn != null)
        {
            if (!TransitionIn.IsPlaying())
            {
                TransitionIn.OnTriggerSequence();
            }
            while (TransitionIn != null && TransitionIn.IsPlaying())
            {
                yield return null;
            }
        }

        OnTransitionInComplete();
    }

    private IEnumerator HideTask()
    {
        yield return TransitionOutTask();
        if (!IsClosed)
        {
            gameObject.SetActive(false);
        }
    }
}
