/*
 * Asks for recommended alliances with an empty request. Each returned record becomes a new T
 * loaded from it, and the array goes to onSuccess.
 */
using System;
using pelvotro.alliances;
using pelvotro.alliances.rpc;

namespace pelvotro.pangolin.alliances
{
    /// <summary>
    /// T needs a parameterless constructor because each alliance is created here before Load fills
    /// it.
    /// </summary>
    public class GetAllianceRecommendationsCommand<T> : AllianceRpcCommand<GetAllianceRecommendationsRequest, GetAllianceRecommendationsResponse> where T : IAlliance, new()
    {
        private readonly Action<T[]> onSuccess;

        public GetAllianceRecommendationsCommand(Action<T[]> onSuccess, AllianceCommandErrorHandle onError) : base(onError)
        {
            this.onSuccess = onSuccess;
        }

        protected override void PopulateRequest(GetAllianceRecommendationsRequest request)
        {
        }

        protected override void HandleResponse(GetAllianceRecommendationsResponse response)
        {
            if (onSuccess != null)
            {
                // Conversion runs only when onSuccess is set; the array keeps the response's order
                // and length.
                onSuccess(Array.ConvertAll(response.alliances, to =>
                {
                    T alliance = new T();
                    alliance.Load(to);
                    return alliance;
                }));
            }
        }
    }
}
