/*
 * Boss vehicle view that, after base setup, shows the league room's boss portrait on
 * ProfilePicture when one is assigned.
 */
using pelvotro.pangolin.config;
using pelvotro.utils;
using UnityEngine;

public class LeagueBossVehicleView : VehicleView {
	public SpriteRenderer ProfilePicture;
	

	public override void Init(VehicleModel model, GameObjectPool pool) {
		base.Init(model, pool);
		
		if (ProfilePicture)
		{
			ProfilePicture.sprite = ResourceCache.Load<Sprite>(Model.GameSession.LeagueRoom.BossMiniPortrait);
		}
	}
}
