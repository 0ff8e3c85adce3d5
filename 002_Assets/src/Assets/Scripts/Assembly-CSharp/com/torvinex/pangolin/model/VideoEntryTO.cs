/*
 * Holds per-entry video event state as keyed protocol fields and tracks, for each event template
 * id, how often that event fired and when its cooldown ends. VideoEventTriggered is the write
 * path: it bumps or creates the counter whose eventTemplate matches the template id and stamps a
 * new expiry. GetEventCount and IsOnCooldown read that same counter by ordinal id match, and
 * ClearEventCount zeroes the counts. ReadKey and Write map fields to numeric keys, so both must
 * use the same numbers.
 */
namespace pelvotro.pangolin.model {
    using pelvotro.pangolin.config;
    using valvivex;
    using System;
    using System.ComponentModel;

    public class VideoEntryTO : ValvivexItem {
        [DefaultValue(0)]
        public int Cooldown;
        [DefaultValue((string) null)]
        public string ActiveEvent;
        [DefaultValue(pelvotro.pangolin.config.VideoEventType.AfterFirstRace)]
        public pelvotro.pangolin.config.VideoEventType Event;
        [DefaultValue(false)]
        public bool HasTimer;
        [DefaultValue(0)]
        public int UnixDayCount;
        [DefaultValue(0)]
        public int UnixEventEndSecs;
        /// <summary>
        /// Counters keyed by template id. The array starts empty rather than null so the loops
        /// below can run before anything is read or triggered, and ReadKey key 9 replaces the whole
        /// array.
        /// </summary>
        public VideoEntryEventCountTO[] eventCounters = new VideoEntryEventCountTO[0];

        public VideoEntryTO()
        {
        }

        public VideoEntryTO(ValvivexRoot root) : base(root)
        {
        }

        public void ClearEventCount()
        {
            // Zeroes every counter's dailyCount but keeps the entries and their
            // cooldownExpiryUnixSecs, so a template on cooldown stays on cooldown after the clear.
            foreach (VideoEntryEventCountTO nto in this.eventCounters)
            {
                nto.dailyCount = 0;
            }
        }

        /// <summary>
        /// Returns the dailyCount of the first counter whose eventTemplate equals template.id under
        /// an ordinal, case-sensitive comparison, or 0 when none matches; template must not be
        /// null.
        /// </summary>
        public int GetEventCount(VideoEventTemplate template)
        {
            foreach (VideoEntryEventCountTO nto in this.eventCounters)
            {
                if (string.Equals(nto.eventTemplate, template.id, StringComparison.Ordinal))
                {
                    return nto.dailyCount;
                }
            }
            return 0;
        }

        public bool IsOnCooldown(VideoEventTemplate template)
        {
            foreach (VideoEntryEventCountTO nto in this.eventCounters)
            {
                if (string.Equals(nto.eventTemplate, template.id, StringComparison.Ordinal))
                {
                    // True while the current UTC time in Unix seconds is before the stored expiry.
                    // For example, a trigger at 1000 with a 3600-second cooldown gives an expiry
                    // of 4600, so a check at 2000 returns true and a check at 4600 returns false.
                    return (DateUtils.DateTimeToUnixSecs(DateTime.UtcNow) < nto.cooldownExpiryUnixSecs);
                }
            }
            // A template that has never been triggered has no counter and so is never on cooldown.
            return false;
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.Event = (pelvotro.pangolin.config.VideoEventType) _input.ReadUint();
                    break;

                case 4:
                    this.UnixDayCount = _input.ReadInt();
                    break;

                case 5:
                    this.Cooldown = _input.ReadInt();
                    break;

                case 6:
                    this.ActiveEvent = _input.ReadString();
                    break;

                case 7:
                    this.UnixEventEndSecs = _input.ReadInt();
                    break;

                case 8:
                    this.HasTimer = _input.ReadBool();
                    break;

                case 9:
                    this.eventCounters = (VideoEntryEventCountTO[]) _input.ReadObjects(typeof(VideoEntryEventCountTO));
                    break;

                // Unknown keys are skipped, so payloads that carry extra fields still load.
                default:
                    _input.Skip();
                    break;
            }
        }

        /// <summary>
        /// Fields equal to their default are left out, and a reader that starts from defaults gets
        /// the same values back. eventCounters is written whenever it is non-null, even when empty.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (this.Event != pelvotro.pangolin.config.VideoEventType.AfterFirstRace)
            {
                _output.Write(1, (uint) this.Event);
            }
            if (this.UnixDayCount != 0)
            {
                _output.Write(4, this.UnixDayCount);
            }
            if (this.Cooldown != 0)
            {
                _output.Write(5, this.Cooldown);
            }
            if (this.ActiveEvent != string.Empty)
            {
                _output.Write(6, this.ActiveEvent);
            }
            if (this.UnixEventEndSecs != 0)
            {
                _output.Write(7, this.UnixEventEndSecs);
            }
            if (this.HasTimer)
            {
                _output.Write(8, this.HasTimer);
            }
            if (this.eventCounters != null)
            {
                _output.Write(9, this.eventCounters);
            }
        }

        public void VideoEventTriggered(VideoEventTemplate template)
        {
            // The expiry is computed once, before the search, so an existing counter and a new one
            // get the same value. EventCooldown is taken as seconds, as AddSeconds expects.
            int cooldownExpiry = DateUtils.DateTimeToUnixSecs(DateTime.UtcNow.AddSeconds(template.EventCooldown));
            foreach (VideoEntryEventCountTO counter in this.eventCounters)
            {
                if (string.Equals(counter.eventTemplate, template.id, StringComparison.Ordinal))
                {
                    counter.dailyCount++;
                    counter.cooldownExpiryUnixSecs = cooldownExpiry;
                    // Returns on the first match, so at most one counter per id is updated or
                    // created by this call.
                    return;
                }
            }
            // When no counter exists yet, one is appended with dailyCount 1. The array is passed
            // by ref so the helper can place a new array in the field.
            ArrayUtils.AddToArray<VideoEntryEventCountTO>(ref this.eventCounters, new VideoEntryEventCountTO { 
                eventTemplate = template.id,
                dailyCount = 1,
                cooldownExpiryUnixSecs = cooldownExpiry
            });
        }
    }
}
