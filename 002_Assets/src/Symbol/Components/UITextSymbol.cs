using UnityEngine;
using UnityEngine.UI;
using pelvotro.sharedlang;

namespace pelvotro.unityui {
/// <summary>
/// Provides the bare minimal text component with a few property aliases for the renderer to find, notably:
///
/// Text --> TextObject.m_Text
/// </summary>
public class UITextSymbol : MonoBehaviour {

	public Text TextObject;

	/// <summary>
	/// SerializedPath points the renderer at the Text component's serialized field. The getter
	/// returns null when no TextObject is assigned.
	/// </summary>
	[UISymbolProperty(SerializedPath = "TextObject.m_Text")]
	public string Text {
		get {
			return TextObject ? TextObject.text : null;
		}
		set {
			if (TextObject) {
				TextObject.text = value;
			}
		}
	}
}

}
