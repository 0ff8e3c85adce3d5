/*
 * Holds three analytics settings, a reporting window and two integer report lists, which are read
 * from and written to the proto stream by key number.
 */
namespace pelvotro.pangolin.config
{
    using valvivex;
    using System.ComponentModel;

    public class AnalyticsConfig : ValvivexItem
    {
        [DefaultValue(0)]
        public int appsflyerReportingWindow = 0;

        public int[] appsflyerRacesPlayedReports = new int[0];

        public int[] appsflyerVideoAdsWatchedReports = new int[0];
        // Empty protobuf constructor
        public AnalyticsConfig() { }

        // Unity constructor
        public AnalyticsConfig(ValvivexRoot root) : base(root) { }

        // Read a single key from the ProtoInput stream
        protected override void ReadKey(int _key, ProtoInput _input)
        {

            switch (_key)
            {
                // Keys 1 to 3 all use the Z variants: ReadIntZ and ReadIntZs here and WriteZ in
                // Write. Each key is read back with the same call family it was written with.
                case 1: appsflyerReportingWindow = _input.ReadIntZ(); break;
                case 2: appsflyerRacesPlayedReports = _input.ReadIntZs(); break;
                case 3: appsflyerVideoAdsWatchedReports = _input.ReadIntZs(); break;
                default: _input.Skip(); break;
            }
        }

        // Write all our members to the ProtoOutput stream
        public override void Write(ProtoOutput _output)
        {
            if (appsflyerReportingWindow != 0)
            {
                _output.WriteZ(1, appsflyerReportingWindow);
            }
            // Both report arrays are passed to WriteZ on each call, without the default check
            // applied to key 1.
            _output.WriteZ(2, appsflyerRacesPlayedReports);
            _output.WriteZ(3, appsflyerVideoAdsWatchedReports);
        }
    }
}
