/*
 * Shows a confirmation dialog as a step on a SequenceRunner. Callers build a Parameters value in
 * one of two modes: a resource cost or a text button label. AppendSequence queues Sequence, which
 * loads the prefab from Resources, adds it to the root UI and runs Setup, then waits until the
 * dialog reports closed, so the step lasts as long as the dialog is open. Setup wires the confirm
 * button for the chosen mode and a cancel handler on the background. DoConfirm checks the
 * profile's resources and queues either a purchase prompt or a can't-afford notice.
 */
using System;
using System.Collections;
using pelvotro.pangolin.config;
using pelvotro.unityui;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmDialog : BaseDialog
{
	public struct Parameters
	{
		public string Message;
		public string ResourcePath;

		public Resource Resource;
		public string Button;
		public Action ConfirmAction;
		public Action CancelAction;
		public string DebugName;

		/// <summary>
		/// Resource mode: Button is left null, so Setup shows the resource button and hides the
		/// text button.
		/// </summary>
		public Parameters(string message, Resource resource, Action confirmAction, Action cancelAction, string resourcePath = "UIPrefabs/ConfirmDialog", string debugName = "")
		{
			this.Message = message;
			this.ResourcePath = resourcePath;

			this.Resource = resource;
			this.Button = null;
			this.ConfirmAction = confirmAction;
			this.CancelAction = cancelAction;
			this.DebugName = debugName;
		}

		/// <summary>
		/// Text mode: Resource is null, so only the text button is shown. With the default null
		/// cancel action, Esc may close the dialog.
		/// </summary>
		public Parameters(string message, string button, Action confirmAction, Action cancelAction = null, string prefabPath = "UIPrefabs/ConfirmDialog", string debugName = "") {
			this.Message = message;
			this.ResourcePath = prefabPath;

			this.Resource = null;
			this.Button = button;
			this.ConfirmAction = confirmAction;
			this.CancelAction = cancelAction;
			this.DebugName = debugName;
		}
	}

	[SerializeField]
	private Text content;

	[SerializeField]
	private ButtonSymbol resourceButton;
	[SerializeField]
	private ResourceSymbol resourceSymbol;

	[SerializeField]
	private ButtonSymbol textButton;
	[SerializeField]
	private UITextSymbol textSymbol;

	[SerializeField]
	private Button bg;

	public string DebugName;
	
	// Set to false to only allow use of buttons
	private bool canCloseFromEscKey = false;

	protected override bool CanCloseFromEscKey {
		get {
			return canCloseFromEscKey;
		}
	}
	
	private void Setup (Parameters data)
	{
		if (this.content != null) {
			this.content.text = data.Message;
		}
		if (data.Resource != null) {
			// The dialog closes before ConfirmAction runs. A null action just closes it.
			this.resourceButton.SetOnClick(delegate ()
			{
				this.Close();
				if (data.ConfirmAction != null)
				{
					data.ConfirmAction();
				}
			});
			this.resourceSymbol.Set(data.Resource.type, data.Resource.amount);
		}
		if (this.resourceButton != null) {
			this.resourceButton.gameObject.SetActive(data.Resource != null);
		}
		if (data.Button != null && this.textButton != null) {
			this.textButton.SetOnClick(delegate ()
			{
				this.Close();
				if (data.ConfirmAction != null)
				{
					data.ConfirmAction();
				}
			});
			this.textSymbol.Text = data.Button;
		}
		if (this.textButton != null) {
			this.textButton.gameObject.SetActive(data.Button != null);
		}

		// Tapping the background closes the dialog and runs CancelAction if one is set. Each Setup
		// call adds another listener.
		bg.onClick.AddListener(delegate ()
		{
			this.Close();
			if (data.CancelAction != null)
			{
				data.CancelAction();
			}
		});
		// Esc closing is allowed only when there is no cancel action.
		canCloseFromEscKey = data.CancelAction == null;
		DebugName = data.DebugName;
	}

	private static IEnumerator Sequence(Parameters data)
	{
		ConfirmDialog dialogPrefab = Resources.Load<ConfirmDialog>(data.ResourcePath);
		ConfirmDialog dialog = App.Instance.RootUI.AddDialogPrefab<ConfirmDialog>(dialogPrefab);
		dialog.Setup(data);
		// Polling once per frame keeps this queued step running until the dialog is closed.
		while (!dialog.IsClosed)
		{
			yield return null;
		}
		yield break;
	}
	
	public static void AppendSequence(Parameters parameters)
	{
		AppendSequence(parameters, App.Instance.SequenceRunner);
	}
	
	public static void AppendSequence(Parameters parameters, SequenceRunner sequence)
	{
		sequence.QueueAppend<Parameters>(Sequence, parameters);
	}

	// The can't-afford message with only an OK button (no way to the shop).
	public static void ShowCannotAffordWithoutGoToShopButton () {
		AppendSequence(new ConfirmDialog.Parameters(Lang.Tran("shop-cantafford-message", "You can't afford this item!"), Lang.Tran("shop-cantafford-button", "Ok"), null));
	}

	public static void DoConfirm (Resource cost, Action action, Action cantAffordAction = null, string itemName = "") {
		// If the cost is affordable, the prompt is in resource mode with the item name in orange.
		// Otherwise an OK notice appears, and its button runs cantAffordAction.
		if (App.Instance.Profile.Resources.CanAfford(cost)) {
			AppendSequence(new ConfirmDialog.Parameters(string.Format(Lang.Tran("shop-confirm-message", "Buy {0}?"), $"<color=#fa9c00>{itemName}</color>"), cost, action, null));
		} else {
			AppendSequence(new ConfirmDialog.Parameters(Lang.Tran("shop-cantafford-message", "You can't afford this item!"), Lang.Tran("shop-cantafford-button", "Ok"), cantAffordAction, null));
		}
	}

	/// <summary>
	/// This overload uses text mode with the cost string as the button label and skips the
	/// affordability check.
	/// </summary>
	public static void DoConfirm (string cost, Action action, Action cantAffordAction = null, string itemName = "") {
		AppendSequence(new ConfirmDialog.Parameters(string.Format(Lang.Tran("shop-confirm-message", "Buy {0}?"), $"<color=#fa9c00>{itemName}</color>"), cost, action, null));
		
	}
}
