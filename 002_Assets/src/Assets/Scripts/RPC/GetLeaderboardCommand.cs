/*
 * Requests a page of the global leaderboard and keeps the result on the command. A caller runs
 * Fetch as a coroutine: it retries connecting until the network is connected, enqueues this
 * command, and then yields each frame until NetworkUtil reports it finished. The base class calls
 * PopulateRequest to build the request. It then calls either HandleResponse, which stores the
 * players and the optional own rank, or ReceivedError, which stores the error.
 */
using pelvotro.pangolin.commands;
using pelvotro.pangolin.model;
using pelvotro.pangolin.Util;
using pelvotro.rpc;
using System.Collections;

namespace pelvotro.pangolin.network
{
    public class GetLeaderboardCommand : AbstractGameServiceRpc<GetLeaderboardReq, GetLeaderboardResp>
    {
        private bool includeMyPosition;

        public GetLeaderboardCommand( int offset, int count, bool requestMyPosition )
        {
            Offset = offset;
            Count = count;
            this.includeMyPosition = requestMyPosition;
        }

        public int Offset { get; private set; }

        public int Count { get; private set; }

        public LeagueRoomEntryTO[] Players { get; private set; }

        public RpcError Error { get; private set; }

        public int? MyPosition { get; private set;  }

        public override RpcType RpcEnumType
        {
            get { return RpcType.GetLeaderboard; }
        }

        public IEnumerator Fetch()
        {
            var network = App.Instance.Network;

            // Ensure that network has been initialised
            while( network.State != NetworkManager.NetworkState.Connected )
            {
                // Each connection attempt is yielded, so the coroutine pauses while it runs; the
                // loop has no retry limit.
                yield return network.TryConnectNow( 3f );
            }

            // send request
            network.EnqueueRequest( this, true );
            while( NetworkUtil.IsFinished( this ) == false )
            {
                yield return null; // wait until the request is finished
            }
        }

        protected override void PopulateRequest( GetLeaderboardReq request )
        {
            request.leaderboardType = LeaderboardType.Global;
            request.offset = Offset;
            request.count = Count;
            request.includeMyPosition = includeMyPosition;
        }

        protected override void HandleResponse( GetLeaderboardResp response )
        {
            Players = response.Players;

            // sanitise player names
            var sanitizer = new NameSanitizer( GameConfigHandler.Instance.Data.NameConfig );

            foreach( var player in Players )
            {
                // Only entries that arrive without a sanitised name are processed, and
                // SanitisedName is set only when sanitising changed the name, so unchanged names
                // keep it empty.
                if( string.IsNullOrEmpty( player.PlayerInfo.SanitisedName ) )
                {
                    string name = sanitizer.Sanitize( player.PlayerInfo.Name );

                    if( name != player.PlayerInfo.Name )
                    {
                        player.PlayerInfo.SanitisedName = name;
                    }
                }
            }

            // A value of -1 means there is no position and becomes null; for example, 5 stays 5.
            MyPosition = ( response.MyPosition != -1 ) ? (int?)response.MyPosition : null;
        }

        public override bool ReceivedError( RpcError error )
        {
            Error = error;
            // Records the error and returns true; Error stays null when the call succeeds.
            return true;
        }
    }
}
