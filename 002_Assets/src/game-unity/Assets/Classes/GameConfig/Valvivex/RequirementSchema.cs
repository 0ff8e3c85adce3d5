/*
 * A requirement that lists other requirements by id. The ids are written as a nested message under
 * key 4, after the base fields, and the _rwself flag selects the inner layer. The Requirements
 * property turns the id array into Requirement objects from the GameConfig database on first use
 * and caches them.
 */
using System;
using JsonFx.Json;
using valvivex;

namespace pelvotro.pangolin.config
{
    public class OrListRequirement : Requirement
    {
        public string[] Requirements_id = new string[0];
        private Requirement[] _Requirements;
        private bool _rwself;
        public OrListRequirement()
          :
          base()
        {
        }

        public OrListRequirement(ValvivexRoot root)
          :
          base(root)
        {
        }

        [JsonIgnore]
        public Requirement[] Requirements
        {
            get
            {
                // The lookup runs only while the cache is null, so assigning Requirements_id
                // directly after a first read does not refresh the cached objects. The setter
                // updates both the ids and the cache together.
                if (this._Requirements == null)
                    this._Requirements = this.GetDb<GameConfig>().GetRequirementDatabaseList(this.Requirements_id);
                return this._Requirements;
            }
            set
            {
                // Each object's id is taken through the lambda, so the stored ids follow the order
                // of the assigned array.
                this.Requirements_id = this._GetListIds<Requirement>(value, (Func<Requirement, string>)(o => o.id));
                this._Requirements = value;
            }
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (this._rwself)
            {
                switch (_key)
                {
                    case 2:
                        this.Requirements_id = _input.ReadStrings();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else if (_key == 4)
            {
                this._rwself = true;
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
                // The id array is written even when it is empty, with no default check.
                _output.Write(2U, this.Requirements_id);
            }
            else
            {
                base.Write(_output);
                this._rwself = true;
                // The outer write emits the base fields first, then this same object again as the
                // key-4 message with _rwself set, so the recursive Write takes the inner branch.
                _output.Write(4U, (ProtoItem)this, true);
                this._rwself = false;
            }
        }
    }
}
