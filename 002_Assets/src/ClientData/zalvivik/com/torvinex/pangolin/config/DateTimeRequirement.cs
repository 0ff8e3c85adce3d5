using System;
using valvivex;
using JsonFx.Json;

namespace pelvotro.pangolin.config
{
    /// <summary>
    /// Time window stored as millisecond offsets from ValvivexConstants.Epoch. Its fields travel in
    /// a nested message under key 3, after the base id.
    /// </summary>
    public class DateTimeRequirement : Requirement
    {
        public long StartDateMsecs = 0;
        public long EndDateMsecs = 0;
        private bool _rwself = false;

        public DateTimeRequirement() : base() { }

        public DateTimeRequirement(ValvivexRoot root) : base(root) { }

        public DateTime StartDate
        {
            // A zero offset gives Epoch itself, so an unset bound is the instant Epoch.
            get { DateTime Epoch = ValvivexConstants.Epoch; return Epoch.AddMilliseconds ( StartDateMsecs ); }
            // The cast truncates toward zero, so a round trip drops any sub-millisecond part of
            // the DateTime.
            set { this.StartDateMsecs = (long)(value - ValvivexConstants.Epoch).TotalMilliseconds; }
        }
        public DateTime EndDate
        {
            get { DateTime Epoch = ValvivexConstants.Epoch; return Epoch.AddMilliseconds ( EndDateMsecs ); }
            set { this.EndDateMsecs = (long)(value - ValvivexConstants.Epoch).TotalMilliseconds; }
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            // While _rwself is set, keys belong to the nested message. Otherwise key 3 opens it
            // and every other key goes to the base.
            if (this._rwself)
            {
                switch(_key)
                {
                    case 1:
                        this.StartDateMsecs = _input.ReadLong ();
                        break;
                    case 2:
                        this.EndDateMsecs = _input.ReadLong ();
                        break;
                    default:
                        _input.Skip ();
                        break;
                }
            }
            else if (_key == 3)
            {
                // Set before ReadObject so the recursive ReadKey treats the inner keys as 1 and 2.
                // Cleared after, so the next outer key takes the normal path.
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
                // The recursive Write takes the else branch and emits only keys 1 and 2 inside key
                // 3.
                _output.Write (3, (ProtoItem)this, true);
                this._rwself = false;
            }
            else
            {
                // Both offsets are always written, even when zero.
                _output.Write (1, this.StartDateMsecs);
                _output.Write (2, this.EndDateMsecs);
            }
        }

        public bool ContainsDate(DateTime dt)
        {
            // Both ends are inclusive. When both offsets are zero, only Epoch matches.
            return StartDate <= dt && dt <= EndDate;
        }
    }
}
