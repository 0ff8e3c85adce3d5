/*
 * Builds DamageSource values tagged with one of the type strings below. The buff variants fill the
 * id from a single template or from the most recently added buff in a list.
 */
using System.Collections.Generic;
using pelvotro.pangolin.config;

public static class DamageSources
{
    public const string Collision = "collision";
    public const string Projectile = "projectile";
    public const string Laser = "laser";
    public const string Buff = "buff";
    public const string Pickup = "pickup";

    public static DamageSource GetBuff(BuffTemplate buffTemplate)
    {
        // A null template yields a buff source with no id.
        return new DamageSource
        {
            type = Buff,
            id = buffTemplate?.id,
        };
    }

    public static DamageSource GetBuff(List<BuffModel> buffs)
    {
        var source = new DamageSource
        {
            type = Buff
        };

        if (buffs != null && buffs.Count > 0)
        {
            // Scans backwards, so the id comes from the last non-null buff with a template. An
            // empty or null list leaves the id unset.
            for (int i = buffs.Count - 1; i >= 0; i--)
            {
                if (buffs[i] != null && buffs[i].Template != null)
                {
                    source.id = buffs[i].Template.id;
                    break;
                }
            }
        }

        return source;
    }
}
