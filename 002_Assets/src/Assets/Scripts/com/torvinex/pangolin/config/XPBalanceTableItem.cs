/*
 * Holds one row of an XP balance table, pairing a level differential under key 1 with an XP
 * modifier under key 2. Each value is left out of the stream while it is zero.
 */
namespace pelvotro.pangolin.config
{
    using System;
    using System.ComponentModel;
    using valvivex;

    [Serializable]
    public class XPBalanceTableItem : ValvivexItem
    {
        [DefaultValue(0)]
        public int levelDifferential;
        /// <summary>
        /// Zero is both the default and the skipped value. A row whose modifier is 0 has no key 2
        /// and reads back as 0.
        /// </summary>
        [DefaultValue(0f)]
        public float xpModifier;

        public XPBalanceTableItem()
        {
        }

        public XPBalanceTableItem(ValvivexRoot root) : base(root)
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.levelDifferential =  _input.ReadInt();
                    return;
                case 2:
                    this.xpModifier =  _input.ReadFloat();
                    return;
            }
            _input.Skip();
        }

        public override void Write(ProtoOutput _output)
        {
            if (this.levelDifferential != 0)
            {
                _output.Write(1, this.levelDifferential);
            }
            if (this.xpModifier != 0f)
            {
                _output.Write(2, this.xpModifier);
            }
        }
    }
}
