/*
 * Wraps a Button whose click event is replaced by this component's OnClick in Awake, so listeners
 * bound to OnClick fire on clicks.
 */
using UnityEngine;
using UnityEngine.UI;
using pelvotro.sharedlang;

namespace pelvotro.unityui {
/// <summary>
/// Provides the bare minimal button component with the required symbol properties, notably:
///
/// Interactable
/// OnClick = Bindable UnityEvent<Button>
/// </summary>
public class UIButtonSymbol : MonoBehaviour {

	[SerializeField]
	protected Button ButtonObject;

	[UISymbolField]
	public Button.ButtonClickedEvent OnClick;

	[UISymbolProperty]
	public bool Interactable {
		get {
			return ButtonObject && ButtonObject.interactable;
		}
		set {
			if (ButtonObject) {
				ButtonObject.interactable = value;
			}
		}
	}

	private UnityEngine.Events.UnityAction currentAction;

	/// <summary>
	/// Keeps at most one action registered through this method and removes the previous one first.
	/// Passing null just clears it, and with no ButtonObject the call does nothing.
	/// </summary>
	public virtual void SetOnClick(UnityEngine.Events.UnityAction action) {
		if (ButtonObject != null) {
			if (currentAction != null) {
				OnClick.RemoveListener(currentAction);
			}
			currentAction = action;
			if (action != null) {
				OnClick.AddListener(action);
			}
		}
	}

	protected virtual void Awake() {
		if (ButtonObject != null) {
			ButtonObject.onClick = OnClick;
		}
	}
}

}
