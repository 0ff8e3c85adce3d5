/*
 * Shows one onboarding tutorial phase. Init fills texts and the character sprite from the phase,
 * sets overlay hide channels, may set race overrides, and lifts the phase's listed tutorial
 * objects, or clones of them, into ObjectRoot, scaling them and looping a punch animation.
 * TutorialObjects records each object's original parent, sibling index and scale so Close can put
 * it back. Close runs once: it saves flow completion when asked, undoes the overrides and object
 * moves, calls the base close, then runs the phase's close action. The dialog also closes itself
 * when the game state changes to Initialising.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using pelvotro.pangolin.config;
using pelvotro.pangolin;
using pelvotro.pangolin.ui;
using pelvotro.pangolin.events;

public class TutorialPhaseDialog : BaseDialog 
{
	public Text Title;
	public Text Content;
	public Image Character;
	public RectTransform OffsetRoot;
    public RectTransform ObjectRoot;
    public GameObject CloseBlocker;

    /// <summary>
    /// One entry per listed ID that matched an object. Emptied by Close.
    /// </summary>
    private List<TutorialObjectSettings> TutorialObjects = new List<TutorialObjectSettings>();

    public OnboardingFlowTemplate Flow
    {
    	get; private set;
    }

    public TutorialPhaseTemplate Phase
    {
    	get; private set;
    }

    /// <summary>
    /// When true, Close marks Flow as completed in the profile.
    /// </summary>
    public bool Save { get; private set; }

    protected override void Awake()
    {
    	base.Awake();

    	// Runs the transition to its end once. With the default argument, this leaves that
    	// transition's GameObject inactive.
    	if(this.TransitionIn != null)
    	{
    		this.TransitionIn.PreloadSequence();
    	}

        App.Instance.Bus.AddListener<GameStateChange>(this.onGameStarting, this.gameObject);
    }

    public virtual void Init(OnboardingFlowTemplate flow, TutorialPhaseTemplate phase, bool save)
    {
    	// Close then runs with Save still false and Phase null, so it skips saving, override
    	// clearing and the close action.
    	if(phase == null)
    	{
    		this.Close();
    		return;
    	}

        this.Flow = flow;
    	this.Phase = phase;
    	this.Save = save;

        if(this.Title != null)
        {
            this.Title.text = Lang.Tran(phase.Title);
        }

        if(this.Content != null)
        {
            this.Content.text = Lang.Tran(phase.Content);
        }

        if(this.Character != null && string.IsNullOrEmpty(phase.CharacterSprite) == false)
        {
            ResourceCache.LoadSpriteIntoImage(phase.CharacterSprite, this.Character, ResourceCache.Scope.Scene);
        }

        if(this.OffsetRoot != null)
        {
            // Keeps the current x and takes only the vertical offset from the phase.
            this.OffsetRoot.anchoredPosition = new Vector2(this.OffsetRoot.anchoredPosition.x, phase.yOffset);
        }

        // show/hide Radio and Resources UI
        if (phase != null) 
        {
            // The hider is added only when some channel is hidden. Both channels are then set, so
            // a shown channel is explicitly unhidden.
            if (phase.ShowRadio == false || phase.ShowResources == false)
            {
                var hider = GetComponent<OverlayHider> ();
                if (hider == null) 
                {
                    hider = gameObject.AddComponent<OverlayHider> ();
                }

                hider.SetHideChannel (OverlayHidable.OverlayChannel.Resources, !phase.ShowResources);
                hider.SetHideChannel (OverlayHidable.OverlayChannel.Radio, !phase.ShowRadio);
            }
        }

        // set App.Instance.RaceZoneOverride if needed
        if (phase.RaceZoneOverride != null) 
        {
            // Replaces any existing overrides. Close sets them back to null for phases that have a
            // zone override.
            App.Instance.RaceOverrides = new App.RaceSettingOverrides()
            {
                ZoneTemplate = phase.RaceZoneOverride,

            };
        }

        // get tutorial object settings, run animations
        TutorialObject[] tutorialObjects = this.RootUI.GetComponentsInChildren<TutorialObject>(true);
        // IDs with no matching object are skipped. A repeated ID processes the same object again.
        foreach(var tutorialObjectID in phase.TutorialObjects)
        {
            TutorialObject tutorialObject = ArrayUtils.Find(tutorialObjects, (TutorialObject s) => { return s.TutorialObjectID == tutorialObjectID; });
            if(tutorialObject != null)
            {
                TutorialObjectSettings tutorialObjectSettings = new TutorialObjectSettings();

                // move the specified objects up into the top Canvas
                tutorialObjectSettings.Object = tutorialObject.ShouldClone ? UnityEngine.Object.Instantiate<TutorialObject>(tutorialObject, this.ObjectRoot, true) : tutorialObject;
                // Recorded from the source object. Close uses these only for non-clones, since
                // clones are destroyed.
                tutorialObjectSettings.OriginalRoot = tutorialObject.transform.parent;
                tutorialObjectSettings.OriginalSiblingIndex = tutorialObject.transform.GetSiblingIndex();
                tutorialObjectSettings.OriginalScale = tutorialObject.transform.localScale;

                // Close removes this listener again for non-clones.
                if (this.Phase.ClickTutorialObjectToClose && tutorialObjectSettings.Object.Clicked != null) 
                {
                    tutorialObjectSettings.Object.Clicked.AddListener (this.OnTutorialObjectClicked);
                }

                this.TutorialObjects.Add(tutorialObjectSettings);

                if(tutorialObject.ShouldClone == false)
                {
                    // worldPositionStays true keeps the object where it was on screen while it
                    // moves under ObjectRoot.
                    tutorialObjectSettings.Object.transform.SetParent(this.ObjectRoot, true);
                }

                // for Target buttons, scale up
                if (tutorialObject.Scale != 1.0f) 
                {
                    // The target is relative to the original scale: Scale 1.2 on (1,1,1) tweens to
                    // (1.2,1.2,1.2) over 0.45 seconds.
                    tutorialObjectSettings.Object.transform.DOScale(tutorialObject.Scale * tutorialObjectSettings.OriginalScale, 0.45f);
                }

                // user specified placeholder
                if(tutorialObject.PlaceholderPrefab != null)
                {
                    // The placeholder takes the object's old parent and sibling index, filling its
                    // slot while the object is away.
                    tutorialObjectSettings.PlaceholderInstance = GameObject.Instantiate(tutorialObject.PlaceholderPrefab);
                    tutorialObjectSettings.PlaceholderInstance.transform.SetParent(tutorialObjectSettings.OriginalRoot, false);
                    tutorialObjectSettings.PlaceholderInstance.transform.SetSiblingIndex(tutorialObjectSettings.OriginalSiblingIndex);
                }

                // setup the loop sequence for the selected tutorial object
                tutorialObjectSettings.Sequence = DOTween.Sequence();
                // A 25-unit upward punch over 0.8 seconds with 5 vibrations. With -1 loops it
                // repeats until Close kills it.
                tutorialObjectSettings.Sequence.Append (tutorialObjectSettings.Object.transform.DOPunchPosition (Vector3.up * 25.0f, 0.8f, 5, 1.0f, false).SetDelay (0.8f));
                tutorialObjectSettings.Sequence.SetLoops(-1, LoopType.Restart);
            }
        }

        if (CloseBlocker != null)
        {
            // The blocker is active only when clicking anywhere may close the phase;
            // OnClickBlocker is its handler.
            CloseBlocker.SetActive(Phase.ClickAnywhereToClose);
        }
        
    }

    private void onGameStarting(GameStateChange change)
    {
    	if(change.newState == GameSessionModel.GameState.Initialising)
    	{
            this.Close();
    	}
    }

    private class TutorialObjectSettings
    {
        public TutorialObject Object;
        public GameObject PlaceholderInstance;
        public Transform OriginalRoot;
        public int OriginalSiblingIndex;
        public Vector3 OriginalScale;
        public Sequence Sequence;
    }

    private void OnTutorialObjectClicked()
    {
        if (Phase.ClickTutorialObjectToClose)
        {
            this.Close();
        }
    }

    public override void MovedToDialogQueue(bool playTransition = true)
    {
        this.Close();
    }

    public void OnClickBlocker()
    {
    	// Clicks are ignored until the entry transition has stopped playing.
    	if(this.TransitionIn.IsPlaying() == false)
    	{
    		// Block clicks where transitions are playing to prevent funny business
    		this.Close();
    	}
    }

    public override void Close()
    {
        // The guard keeps saving, restoring and the close action from running twice.
        if(this.IsClosed)
        {
            return;
        }

        // Save progress
        if(this.Save)
        {
            // Save is set only after Init's null-phase check, so Phase is non-null here.
            App.Instance.Profile.CompleteOnboardingFlow(this.Flow);

            Debug.LogFormat("Finished OnTutorialPhase_Sequence For {0}", this.Phase.id);
        }

        if(this.Phase != null && this.Phase.RaceZoneOverride != null)
        {
            App.Instance.RaceOverrides = null;
        }

        if(TutorialObjects.Count > 0)
        {
            foreach(var tutorialObject in this.TutorialObjects)
            {
                if(tutorialObject.Object != null)
                {
                    // destroy clones
                    if (tutorialObject.Object.ShouldClone == true) 
                    {
                        // Clones are destroyed rather than moved back.
                        UnityEngine.Object.DestroyObject(tutorialObject.Object.gameObject);
                    }
                    else
                    {
                        // Stop seqeunce of the arrow
                        if(tutorialObject.Sequence != null)
                        {
                            // Goto(0) puts the object back at the punch start before Kill, so no
                            // partial offset stays on it.
                            tutorialObject.Sequence.Goto(0, false);
                            tutorialObject.Sequence.Kill(false);
                        }

                        // destory the user placeholder if it exists
                        if(tutorialObject.PlaceholderInstance != null)
                        {
                            UnityEngine.Object.DestroyObject(tutorialObject.PlaceholderInstance);
                        }

                        // Move object back
                        tutorialObject.Object.transform.SetParent(tutorialObject.OriginalRoot);
                        tutorialObject.Object.transform.SetSiblingIndex(tutorialObject.OriginalSiblingIndex);

                        // scale back object
                        if(tutorialObject.Object.Scale != 1.0f)
                        {
                            // Tweens back to the scale recorded before Init enlarged it.
                            tutorialObject.Object.transform.DOScale(tutorialObject.OriginalScale, 0.45f);
                        }

                        if (this.Phase.ClickTutorialObjectToClose && tutorialObject.Object.Clicked != null) 
                        {
                            tutorialObject.Object.Clicked.RemoveListener (this.OnTutorialObjectClicked);
                        }
                    }
                }
            }

            this.TutorialObjects.Clear();
        }

        if (this.Phase != null) 
        {
            // If either channel was hidden, both views are made active directly.
            if (this.Phase.ShowRadio == false || this.Phase.ShowResources == false)
            {
                App.Instance.RadioView.SetActive (true);
                App.Instance.ResourcesView.SetActive (true);
            }
        }

    	// The dialog closes before the close action, so a new race or dialog starts after it.
    	base.Close();

        if(this.Phase != null)
        {
            if(this.Phase.OnCloseAction is StartRaceAction)
            {
                var startRaceAction = this.Phase.OnCloseAction as StartRaceAction;
                // Starts a new game with overrides built from the action's zone template.
                App.Instance.StartNewGame(new App.RaceSettingOverrides { ZoneTemplate = startRaceAction.zoneTemplate });
            }
            else if(this.Phase.OnCloseAction is OpenDialogAction)
            {
                var openDialogAction = this.Phase.OnCloseAction as OpenDialogAction;
                // Loads a BaseDialog prefab from Resources using the path in the action and adds
                // it to the root UI.
                App.Instance.RootUI.AddDialogPrefab<BaseDialog>(Resources.Load<BaseDialog>(openDialogAction.uiDialog));
            }
        }
    }
}
