using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using UnityEngine;

namespace pelvotro.pangolin.Util
{
	/// <summary>
	/// Looks up what a player's vehicle is built from: its template, the body fitted to it, and the prefabs and
	/// weapon positions that the body changes from the template's.
	/// </summary>
	public static class VehicleUtil
	{
		public static VehicleTemplate GetVehicleTemplate(VehicleProfileTO vehicle)
		{
			return vehicle != null ? GameConfigHandler.Instance.GetVehicleById(vehicle.Template) : null;
		}

		public static VehicleBodyConfig GetVehicleBodyConfig(VehicleProfileTO vehicle)
		{
			return vehicle != null && vehicle.CurrentBody != 0 ? GameConfigHandler.Instance.Data.GetVehicleBodyConfigById(vehicle.CurrentBody) : null;
		}

		public static string GetVehiclePrefabPath(VehicleTemplate template, VehicleBodyConfig bodyConfig)
		{
			return bodyConfig != null && !string.IsNullOrEmpty(bodyConfig.prefab) ? bodyConfig.prefab : template.prefab;
		}

		public static string GetCurrentArmorPrefabPath(VehicleTemplate template, VehicleBodyConfig bodyConfig)
		{
			return bodyConfig != null && !string.IsNullOrEmpty(bodyConfig.armorPrefab) ? bodyConfig.armorPrefab : template.armorPrefab;
		}

		public static WeaponSystemHardpointOverride GetHardpointOverride(VehicleBodyConfig bodyConfig, int hardpointIndex)
		{
			if (bodyConfig == null || bodyConfig.hardpointOverrides == null || hardpointIndex < 0 || hardpointIndex >= bodyConfig.hardpointOverrides.Length)
				return null;
			return bodyConfig.hardpointOverrides[hardpointIndex];
		}

		/// <summary>A hardpoint's offset (position, distance), as the body overrides it.</summary>
		public static Vector3 GetHardpointOffset(WeaponHardpointItem hardpoint, WeaponSystemHardpointOverride hardpointOverride)
		{
			if (hardpointOverride != null)
				return new Vector3(hardpointOverride.positionOffsetOverride, hardpointOverride.distanceOffsetOverride, 0f);
			return new Vector3(hardpoint.positionOffset, hardpoint.distanceOffset, 0f);
		}

		/// <summary>Where the weapon mount sits (position, distance), as the body overrides it.</summary>
		public static Vector3 GetWeaponMountPosition(VehicleTemplate template, VehicleBodyConfig bodyConfig)
		{
			if (bodyConfig != null && bodyConfig.weaponSystemPositionOverride != null)
				return new Vector3(bodyConfig.weaponSystemPositionOverride.mountPosition, bodyConfig.weaponSystemPositionOverride.mountDistance, 0f);
			if (template != null && template.weaponSystem != null)
				return new Vector3(template.weaponSystem.MountPosition, template.weaponSystem.MountDistance, 0f);
			return Vector3.zero;
		}
	}
}
