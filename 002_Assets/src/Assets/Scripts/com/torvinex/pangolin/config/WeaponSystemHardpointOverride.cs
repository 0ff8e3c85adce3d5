/*
 * Holds a pair of hardpoint position and distance offset overrides, stored under keys 1 and 2.
 * Each value is left out of the stream while it is zero.
 */
namespace pelvotro.pangolin.config
{
    using System;
    using System.ComponentModel;
    using valvivex;

    [Serializable]
    public class WeaponSystemHardpointOverride : ValvivexItem
    {
        /// <summary>
        /// Zero is both the default and the skipped value. An override of exactly 0 is therefore
        /// never stored and reads back the same as an absent one.
        /// </summary>
        [DefaultValue(0f)]
        public float positionOffsetOverride;
        [DefaultValue(0f)]
        public float distanceOffsetOverride;

        public WeaponSystemHardpointOverride()
        {
        }

        public WeaponSystemHardpointOverride(ValvivexRoot root) : base(root)
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.positionOffsetOverride =  _input.ReadFloat();
                    return;
                case 2:
                    this.distanceOffsetOverride =  _input.ReadFloat();
                    return;
            }
            _input.Skip();
        }

        public override void Write(ProtoOutput _output)
        {
            if (this.positionOffsetOverride != 0f)
            {
                _output.Write(1, this.positionOffsetOverride);
            }
            if (this.distanceOffsetOverride != 0f)
            {
                _output.Write(2, this.distanceOffsetOverride);
            }
        }
    }
}
