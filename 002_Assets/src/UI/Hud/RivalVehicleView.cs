/*
 * After the base VehicleView setup, shows the last tracked rival's portrait. Then, if rival player
 * info and a vehicle template for its car level exist, it copies the sprite and material from the
 * vehicle prefab resolved from that template and body config. Finally it applies colours: from the
 * body config's colours when a body config is found, otherwise from the template with the rival's
 * paint and livery.
 */
using pelvotro.pangolin;
using pelvotro.pangolin.Util;
using pelvotro.utils;
using UnityEngine;

public class RivalVehicleView : VehicleView
{
	public SpriteRenderer ProfilePicture;

	public override void Init(VehicleModel model, GameObjectPool pool)
	{
		base.Init(model, pool);
		if (ProfilePicture)
		{
			// The portrait goes through the Permanent resource cache and is set even when the
			// rival has no player info.
			ProfilePicture.sprite = ResourceCache.Load<Sprite>(Model.GameSession.RivalTracking.LastRival.PortraitSprite);
		}
		if (Model.RivalPlayerInfo == null)
		{
			return;
		}
		var playerVehicleTemplateByVehicleLevel = GameConfigHandler.Instance.GetPlayerVehicleTemplateByVehicleLevel((int)Model.RivalPlayerInfo.CarLevel);
		if (playerVehicleTemplateByVehicleLevel == null)
		{
			return;
		}
		var vehicleBodyConfig = GameConfigHandler.Instance.Data.GetVehicleBodyConfigById(Model.RivalPlayerInfo.BodyId);
		string vehiclePrefabPath = VehicleUtil.GetVehiclePrefabPath(playerVehicleTemplateByVehicleLevel, vehicleBodyConfig);
		VehicleView vehicleView = ResourceCache.Load<VehicleView>(vehiclePrefabPath);
		if (vehicleView != null)
		{
			SpriteRenderer sprite = vehicleView.Sprite;
			if (sprite)
			{
				// Clearing material first makes the renderer draw with the prefab's shared
				// material. A material returned by SetupColours later replaces it.
				Sprite.material = null;
				Sprite.sharedMaterial = sprite.sharedMaterial;
				Sprite.sprite = sprite.sprite;
			}
			if (ShadowSprite)
			{
				ShadowSprite.sprite = sprite.sprite;
			}
		}
		if (vehicleBodyConfig != null)
		{
			if (vehicleBodyConfig.colours != null)
			{
				Material material = VehicleSpriteUtil.SetupColours(Sprite.sharedMaterial, vehicleBodyConfig);
				if (material)
				{
					Sprite.material = material;
				}
			}
		}
		else
		{
			VehicleSpriteUtil.SetupColours(Sprite, playerVehicleTemplateByVehicleLevel, Model.RivalPlayerInfo.PaintId, Model.RivalPlayerInfo.LiverySlot);
		}
	}
}
