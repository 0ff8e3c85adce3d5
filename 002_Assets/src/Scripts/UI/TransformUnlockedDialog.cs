/*
 * Fills a dialog with a vehicle's translated name and the sprite loaded from "Transformations/"
 * plus its id; a null template leaves the dialog unchanged.
 */
using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

public class TransformUnlockedDialog : BaseDialog {
	public Text TransformationTitle;
	public Image TransformationSprite;
	public void Set(VehicleTemplate vehicleTemplate) {
		if (vehicleTemplate != null) {
			TransformationTitle.text = Lang.Tran(vehicleTemplate.name);
			ResourceCache.LoadSpriteIntoImage("Transformations/" + vehicleTemplate.id, TransformationSprite);
		}
	}
}
