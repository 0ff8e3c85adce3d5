/*
 * Every Show and AppendSequence overload builds a Parameters and ends in Sequence, which loads the
 * prefab named by ResourcePath, adds it to the RootUI, fills it through Setup, hands it to OnShown
 * and then yields once a frame until the dialog is closed. Because Sequence only finishes when the
 * dialog closes, the coroutine or queued step that runs it lasts exactly as long as the dialog.
 * Setup is the single place the dialog's fields are filled and its buttons are built from the
 * prefab's template button.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's plain message dialog: a message (and a title and background picture where its prefab has them)
/// with a button for each Button given. A button calls its Action, closing the dialog first when IsClose is
/// set. With closeOnClick a tap outside, or the back key, closes it too. Show opens it at once on a
/// coroutine runner; AppendSequence queues it on the app's sequence, after the dialogs before it.
/// </summary>
public class BasicDialog : BaseDialog
{
    /// <summary>
    /// A Resources path, loaded with Resources.Load, so it is relative to a Resources folder and
    /// has no file extension.
    /// </summary>
    public const string DefaultResourcePath = "UIPrefabs/BasicDialog";

    /// <summary>
    /// One button to build; Text reaches the clone's label only if the button template has a Text
    /// child.
    /// </summary>
    public class Button
    {
        public string Text;
        public bool IsClose;
        public Action Action;
    }

    /// <summary>
    /// All three constructors chain to the first, so CloseOnClick and Buttons are always set; only
    /// the third sets Title and Background, and only the second replaces the default ResourcePath.
    /// </summary>
    public class Parameters
    {
        public string Title;
        public string Message;
        public Texture Background;
        public bool CloseOnClick;
        public string ResourcePath = DefaultResourcePath;
        public Button[] Buttons;
        public Action<BasicDialog> OnShown;

        /// <summary>
        /// Called with no buttons, the params array is empty rather than null, so Setup adds no
        /// buttons.
        /// </summary>
        public Parameters(string message, bool closeOnClick, params Button[] buttons)
        {
            Message = message;
            CloseOnClick = closeOnClick;
            Buttons = buttons;
        }

        public Parameters(string message, bool closeOnClick, string resourcePath, params Button[] buttons)
            : this(message, closeOnClick, buttons)
        {
            ResourcePath = resourcePath;
        }

        public Parameters(string title, string message, Texture background, bool closeOnClick, params Button[] buttons)
            : this(message, closeOnClick, buttons)
        {
            Title = title;
            Background = background;
        }
    }

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Text messageText;

    [SerializeField]
    private RawImage background;

    [SerializeField]
    private UnityEngine.UI.Button buttonPrefab;

    [SerializeField]
    private Transform buttonContainer;

    /// <summary>
    /// Copied from the Parameters in Setup; BaseDialog reads it through CanCloseFromEscKey for both
    /// the back key and a background tap.
    /// </summary>
    private bool closeOnClick;

    protected override bool CanCloseFromEscKey
    {
        get { return closeOnClick; }
    }

    public static void Show(IPangolinCoroutineRunner runner, string message, bool closeOnClick = true, params Button[] buttons)
    {
        Show(runner, new Parameters(message, closeOnClick, buttons));
    }

    public static void Show(IPangolinCoroutineRunner runner, string message, bool closeOnClick, string resourcePath, params Button[] buttons)
    {
        Show(runner, new Parameters(message, closeOnClick, resourcePath, buttons));
    }

    public static void Show(IPangolinCoroutineRunner runner, Parameters parameters)
    {
        runner.StartCoroutine(Sequence(parameters));
    }

    public static void AppendSequence(string message, bool closeOnClick = true, params Button[] buttons)
    {
        AppendSequence(new Parameters(message, closeOnClick, buttons));
    }

    /// <summary>
    /// No buttons are passed, so the dialog gets none from Setup; onShown is the caller's only hook
    /// to reach the dialog instance after it is filled.
    /// </summary>
    public static void AppendSequence(string message, bool closeOnClick, string resourcePath, Action<BasicDialog> onShown)
    {
        AppendSequence(new Parameters(message, closeOnClick, resourcePath) { OnShown = onShown });
    }

    public static void AppendSequence(Parameters parameters)
    {
        App.Instance.SequenceRunner.QueueAppend<Parameters>(Sequence, parameters);
    }

    private static IEnumerator Sequence(Parameters parameters)
    {
        BasicDialog prefab = Resources.Load<BasicDialog>(parameters.ResourcePath);
        BasicDialog dialog = App.Instance.RootUI.AddDialogPrefab<BasicDialog>(prefab);
        // Setup runs before OnShown, so the callback sees the texts and buttons already in place.
        dialog.Setup(parameters);
        if (parameters.OnShown != null)
        {
            parameters.OnShown(dialog);
        }

        // Polling once a frame keeps the sequence step alive until the dialog is closed, which is
        // what holds back whatever is queued after it.
        while (!dialog.IsClosed)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Each serialized field is optional and skipped when unset, so a prefab without a title,
    /// background or button template still works.
    /// </summary>
    private void Setup(Parameters parameters)
    {
        closeOnClick = parameters.CloseOnClick;

        if (titleText != null)
        {
            // The title is hidden when null or empty, e.g. for the two constructors that never set
            // it.
            titleText.gameObject.SetActive(!string.IsNullOrEmpty(parameters.Title));
            titleText.text = parameters.Title;
        }
        if (messageText != null)
        {
            messageText.text = parameters.Message;
        }
        // Without a given Background the prefab's own texture stays.
        if (background != null && parameters.Background != null)
        {
            background.texture = parameters.Background;
        }

        if (parameters.Buttons != null && buttonPrefab != null)
        {
            // Without a container the clones go beside the template button under its parent.
            Transform container = buttonContainer != null ? buttonContainer : buttonPrefab.transform.parent;
            foreach (var button in parameters.Buttons)
            {
                AddButton(button, container);
            }
        }
    }

    private void AddButton(Button button, Transform container)
    {
        // worldPositionStays is false, so each clone keeps the template's local layout under the
        // container.
        UnityEngine.UI.Button uiButton = Instantiate(buttonPrefab, container, false);
        // Clones are activated explicitly, so an inactive template still yields visible buttons.
        uiButton.gameObject.SetActive(true);

        // Passing true includes inactive children, so a label that starts hidden is still found.
        Text label = uiButton.GetComponentInChildren<Text>(true);
        if (label != null)
        {
            label.text = button.Text;
        }

        // The closure captures this Button; Close is called before Action, and a button with
        // IsClose false and no Action does nothing when tapped.
        uiButton.onClick.AddListener(delegate
        {
            if (button.IsClose)
            {
                Close();
            }
            if (button.Action != null)
            {
                button.Action();
            }
        });
    }
}
