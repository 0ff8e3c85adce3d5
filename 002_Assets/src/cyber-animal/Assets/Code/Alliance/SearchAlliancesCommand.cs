/*
 * Searches alliances by text, one page at a time. The constructor holds the term, the page size
 * and the offset. PopulateRequest sends these three values. HandleResponse turns each alliance
 * transfer object in the response into a fresh T, through T's parameterless constructor and its
 * Load, and hands the callback the resulting array in the server's order.
 */
using System;
using pelvotro.alliances;
using pelvotro.alliances.rpc;

namespace pelvotro.pangolin.alliances
{
    public class SearchAlliancesCommand<T> : AllianceRpcCommand<SearchAlliancesRequest, SearchAlliancesResponse> where T : IAlliance, new()
    {
        private readonly string searchTerm;
        private readonly int count;
        private readonly int offset;
        private readonly Action<T[]> onSuccess;

        public SearchAlliancesCommand(string searchTerm, int count, int offset, Action<T[]> onSuccess, AllianceCommandErrorHandle onError) : base(onError)
        {
            this.searchTerm = searchTerm;
            this.count = count;
            this.offset = offset;
            this.onSuccess = onSuccess;
        }

        protected override void PopulateRequest(SearchAlliancesRequest request)
        {
            // A null search term is sent as an empty string, so the request field is never null.
            request.searchTerm = searchTerm ?? string.Empty;
            // count and offset are sent unchecked; paging, for example count 20 with offset 40 for
            // the third page, is left to the server.
            request.count = count;
            request.offset = offset;
        }

        protected override void HandleResponse(SearchAlliancesResponse response)
        {
            if (onSuccess != null)
            {
                // Array.ConvertAll gives an array as long as response.alliances, so an empty
                // result reaches the callback as an empty T[].
                onSuccess(Array.ConvertAll(response.alliances, to =>
                {
                    // Each item gets its own new T, so the returned alliances share no instances.
                    T alliance = new T();
                    alliance.Load(to);
                    return alliance;
                }));
            }
        }
    }
}
