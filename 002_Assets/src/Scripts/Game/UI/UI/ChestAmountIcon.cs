/*
 * Fills a chest display with its template's icon, translated name and comma-formatted amount, and
 * hides the object when the template is null.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.ui {
	using UnityEngine;
	using UnityEngine.UI;

	public class ChestAmountIcon : MonoBehaviour {
		[SerializeField]
		private Image icon;

		[SerializeField]
		private Text amountText;
		[SerializeField]
		private Text chestName;

		public void Setup(ChestTemplate template, int amount = 1) {
			gameObject.SetActive(template != null);
			if (template != null) {
				// Each serialized field is optional, and unassigned ones are skipped.
				if (icon) {
					ResourceCache.LoadSpriteIntoImage(template.Icon, icon);
				}
				if (amountText) {
					amountText.text = StringUtils.AddCommasToInt(amount);
				}
				if (chestName) {
					chestName.text = Lang.Tran(template.ChestName);
				}
			}
		}
	}
}
