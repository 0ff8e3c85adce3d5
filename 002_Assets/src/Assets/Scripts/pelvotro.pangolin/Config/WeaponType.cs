/*
 * Weapon kinds start at 1, so zero matches no member.
 */
namespace pelvotro.pangolin.config
{
	public enum WeaponType
	{
		Projectile = 1,
		Laser = 2,
	}
}
