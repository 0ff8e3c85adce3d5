using System.ComponentModel;
using valvivex;
using JsonFx.Json;

namespace pelvotro.pangolin.config
{
    /// <summary>
    /// Purchase cap and record type, nested under key 9.
    /// </summary>
    public class PurchaseLimitRequirement : Requirement
    {
        [DefaultValue(0)]
        public int MaxPurchases = 0;
        [DefaultValue(PurchaseRecordType.ShopItemId)]
        public PurchaseRecordType ItemType = PurchaseRecordType.ShopItemId;
        private bool _rwself = false;

        public PurchaseLimitRequirement() : base() { }

        public PurchaseLimitRequirement(ValvivexRoot root) : base(root) { }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (this._rwself)
            {
                switch(_key)
                {
                    case 1:
                        this.MaxPurchases = _input.ReadInt ();
                        break;
                    case 2:
                        // Stored as a uint. Any number casts to the enum, including ones with no
                        // named member.
                        this.ItemType = (PurchaseRecordType)_input.ReadUint ();
                        break;
                    default:
                        _input.Skip ();
                        break;
                }
            }
            else if (_key == 9)
            {
                // Routes the nested keys 1 and 2 here instead of to the base.
                this._rwself = true;
                _input.ReadObject ((ProtoItem)this);
                this._rwself = false;
            }
            else
                base.ReadKey (_key, _input);
        }

        public override void Write(ProtoOutput _output)
        {
            if (!this._rwself)
            {
                base.Write (_output);
                this._rwself = true;
                _output.Write (9, (ProtoItem)this, true);
                this._rwself = false;
            }
            else
            {
                // A MaxPurchases of 0 is omitted, and a reader keeps the 0 initialiser.
                if (this.MaxPurchases != 0)
                    _output.Write (1, this.MaxPurchases);
                // The default ShopItemId is omitted. It must stay equal to the field initialiser
                // and the DefaultValue.
                if (this.ItemType != PurchaseRecordType.ShopItemId)
                    _output.Write (2, (uint)this.ItemType);
            }
        }
    }
}
