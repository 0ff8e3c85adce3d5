/*
 * Holds an override for a mount's position and distance, stored under keys 1 and 2. Each value is
 * left out of the stream while it is zero.
 */
namespace pelvotro.pangolin.config
{
    using System;
    using System.ComponentModel;
    using valvivex;

    [Serializable]
    public class WeaponSystemMountPositionOverride : ValvivexItem
    {
        /// <summary>
        /// The value is written only when it is non-zero, so an override to exactly 0 cannot be
        /// told apart from no override once serialized.
        /// </summary>
        [DefaultValue(0f)]
        public float mountPosition;
        [DefaultValue(0f)]
        public float mountDistance;

        public WeaponSystemMountPositionOverride()
        {
        }

        public WeaponSystemMountPositionOverride(ValvivexRoot root) : base(root)
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.mountPosition =  _input.ReadFloat();
                    return;
                case 2:
                    this.mountDistance =  _input.ReadFloat();
                    return;
            }
            _input.Skip();
        }

        public override void Write(ProtoOutput _output)
        {
            if (this.mountPosition != 0f)
            {
                _output.Write(1, this.mountPosition);
            }
            if (this.mountDistance != 0f)
            {
                _output.Write(2, this.mountDistance);
            }
        }
    }
}
