/*
 * Extends SARootUI with an overlay layer, the game's transitions component and a GameObjectPool,
 * and hands itself to BaseDialogs through Init. Dialogs reach Init in two ways: those built by
 * AddPrefabToLayer are initialised right after creation, and those that open later are initialised
 * from the DialogOpened handler hooked up in Awake.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.ui.transitions;
using pelvotro.unityui;
using pelvotro.utils;
using UnityEngine;

/// <summary>
/// The game's root canvas: SARootUI's layers with an overlay layer between the dialogs and the transitions,
/// the game's transitions (random loading screens), a pool for world-tracking UI, and the dialogs it adds
/// told which RootUI they belong to.
/// </summary>
public class RootUI : SARootUI
{
    public const int SortOrder_OverlayLayer = 1500;

    public RectTransform OverlayLayer { get; private set; }

    public GameObjectPool Pool { get; private set; }

    public new PangolinUITransitions Transitions
    {
        get { return base.Transitions as PangolinUITransitions; }
    }

    // The state of the current dialog.
    public UIStates ActiveUIState
    {
        get
        {
            var dialog = Dialogs.CurrentDialog as BaseDialog;
            // With no current dialog, or one that is not a BaseDialog, the state is None.
            return dialog != null ? dialog.UIState : UIStates.None;
        }
    }

    public SAUIScreenConfig CurrentScreenConfig
    {
        get { return PangolinDevice.GetUIConfig().GetOrientationConfig(Screen.orientation).ToScreenConfig(); }
    }

    private int randomTransitionCount;

    protected override void Awake()
    {
        // PangolinUITransitions is added before base.Awake, and only if no SAUITransitions is
        // present; if another SAUITransitions type is already there, the cast in Transitions
        // yields null.
        if (GetComponent<SAUITransitions>() == null)
        {
            gameObject.AddComponent<PangolinUITransitions>();
        }

        base.Awake();

        Pool = gameObject.AddMissingComponent<GameObjectPool>();
        Dialogs.DialogOpened += OnDialogOpened;
    }

    protected override void CreateLayers()
    {
        base.CreateLayers();
        OverlayLayer = CreateLayer("Overlay", _transform, SortOrder_OverlayLayer);
        SAUIOrdering.ApplyOrdering(_transform);
    }

    public override GameObject AddPrefabToLayer(GameObject prefab, RectTransform layer)
    {
        var go = base.AddPrefabToLayer(prefab, layer);
        if (go != null)
        {
            // Every BaseDialog component on the new object is initialised, not only the first one.
            foreach (var dialog in go.GetComponents<BaseDialog>())
            {
                dialog.Init(this);
            }
        }
        return go;
    }

    public void RegisterRandomTransition(SAUITransition prefab)
    {
        // Each registered prefab gets its own name from a counter that only grows:
        // RandomTransition0, then RandomTransition1, and so on.
        Transitions.RegisterRandomTransition(prefab, "RandomTransition" + randomTransitionCount++);
    }

    public SAUITransitionLock ShowRandomTransition()
    {
        return Transitions.ShowRandomTransition();
    }

    private void OnDialogOpened(SABaseDialog opened)
    {
        var dialog = opened as BaseDialog;
        if (dialog != null)
        {
            dialog.Init(this);
        }
    }
}
