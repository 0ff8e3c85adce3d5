/*
 * Adds a Region string to a Requirement. Region is written as a nested message under key 5, after
 * the base requirement's fields. The private _rwself flag switches ReadKey and Write between the
 * outer layer, which defers to the base class, and the inner layer, which holds only Region.
 */
using System.ComponentModel;
using JsonFx.Json;
using valvivex;

namespace pelvotro.pangolin.config
{
    public class RegionRequirement : Requirement
    {
        [DefaultValue("")]
        public string Region = string.Empty;
        /// <summary>
        /// True only while this object's key-5 nested message is being read or written, so that
        /// ReadKey and Write on the same object handle the inner fields.
        /// </summary>
        private bool _rwself;
        public RegionRequirement()
          :
          base()
        {
        }

        public RegionRequirement(ValvivexRoot root)
          :
          base(root)
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (this._rwself)
            {
                switch (_key)
                {
                    case 1:
                        this.Region = _input.ReadString();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else if (_key == 5)
            {
                this._rwself = true;
                // The nested message is read back into this same object, and with the flag set its
                // keys reach the switch above. The flag is reset afterwards so that later outer
                // keys go to the base class.
                _input.ReadObject((ProtoItem)this);
                this._rwself = false;
            }
            else
                base.ReadKey(_key, _input);
        }

        public override void Write(ProtoOutput _output)
        {
            if (this._rwself)
            {
                // An empty Region is omitted, and a reader then keeps the string.Empty
                // initializer.
                if (!string.IsNullOrEmpty(this.Region))
                    _output.Write(1U, this.Region);
            }
            else
            {
                base.Write(_output);
                this._rwself = true;
                _output.Write(5U, (ProtoItem)this, true);
                this._rwself = false;
            }
        }
    }
}
