/*
 * Turns deep links into in-app navigation or reward redemptions. SetupDeepLinkCallbacks first
 * replays links that AppsFlyerUtils buffered, then points its callback at HandleDeepLink so that
 * later links arrive directly. HandleDeepLink unescapes and parses a link and extracts a
 * reference: the whole link for the fastlane scheme, or the af_dp query value for other schemes.
 * It then tries navigation through TryHandleDeepLink and falls back to redeeming a profile reward.
 * OnAction routes a payload to navigation only. Awake must have found the App component on the
 * same object.
 */
using System.Linq;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model.profile;
using UnityEngine;
using UnityEngine.Scripting;

namespace pelvotro.pangolin
{
    public class AppDeepLinks : MonoBehaviour
    {
        private App app;

        private void Awake()
        {
            app = GetComponent<App>();
        }

        public void Init()
        {
        }

        public void SetupDeepLinkCallbacks()
        {
            // The buffer is copied before replaying. It is cleared only after every buffered link
            // has been handled, and the callback is assigned last.
            var references = AppsFlyerUtils.DeepLinkAttributionReferences.ToArray();

            for (var i = 0; i < references.Length; ++i)
            {
                HandleDeepLink(references[i]);
            }
            
            AppsFlyerUtils.DeepLinkAttributionReferences.Clear();
            AppsFlyerUtils.OnDeepLinkAttributionRecieved = HandleDeepLink;
        }

        public void HandleDeepLink(string link)
        {
            Logger.InfoCh("DeepLinking", "OnDeepLinkAttributionRecieved", link);
            if (string.IsNullOrEmpty(link))
            {
                Logger.ErrorCh("DeepLinking", 31, "[NULL DEEP LINK]");
                return;
            }

            // Unescaping happens before parsing, so for the fastlane scheme refId is the unescaped
            // link.
            link = System.Uri.UnescapeDataString(link);

            System.Uri uri = null;

            try
            {
                uri = new System.Uri(link);
            }
            catch (System.Exception e)
            {
                Logger.ErrorCh("DeepLinking", e.GetHashCode(), "[ERROR PARSING LINK]", link, e.Message);
                return;
            }

            string refId = link;

            if (uri.Scheme != "fastlane")
            {
                var parameters = UriExtensions.ParseQueryString(uri);

                if (!parameters.TryGetValue("af_dp", out refId))
                {
                    Logger.ErrorCh("DeepLinking", 31, "Could not find parameter ", "af_dp", " in link: ", link);
                    return;
                }
            }
            
            // When there is no profile the link is logged as an error and dropped, not buffered
            // for later.
            if (app.ProfileUtil.Profile != null)
            {
                // Stripping the scheme leaves a path such as "open/shop/x", which is the form
                // TryHandleDeepLink and the reward lookup receive.
                refId = refId.Replace("fastlane://", string.Empty);
                
                if (TryHandleDeepLink(refId))
                {
                    PangolinAnalytics.TrackDeeplinkHandled(refId);
                }
                else
                {
                    // Only references that are not navigation commands are treated as reward refs.
                    var awardResult = app.ProfileUtil.Profile.DeepLink.AwardDeepLinkReward(refId, OpTypes.Real);
                    // Success returns early. Each failure case, and any result not listed, falls
                    // through to the error log below.
                    switch (awardResult)
                    {
                        case PlayerDeepLink.AwardDeepLinkRewardResult.Failed_InvalidRefID:
                        case PlayerDeepLink.AwardDeepLinkRewardResult.Failed_InvalidDeepLink:
                        case PlayerDeepLink.AwardDeepLinkRewardResult.Failed_InvalidDeepLinkReward:
                            BasicDialog.AppendSequence(Lang.Tran("deeplink-invalid", "This loot link is not valid."));
                            break;
                        case PlayerDeepLink.AwardDeepLinkRewardResult.Failed_DeepLinkAlreadyAwarded:
                            BasicDialog.AppendSequence(Lang.Tran("deeplink-redeemed", "This loot link has already been redeemed."));
                            break;
                        case PlayerDeepLink.AwardDeepLinkRewardResult.Success:
                            PangolinAnalytics.TrackDeeplinkRedeem(refId);
                            Logger.LogCh("DeepLinking", "Successfully redeemed deeplink ref ", refId, " with result: ", awardResult.ToString("G"));
                            // The ref is recorded on the profile only after a successful award.
                            app.ProfileUtil.Profile.DeepLink.SetDeeplinkRef(refId);
                            return;
                    }
                    Logger.ErrorCh("DeepLinking", 31, "Attempted to redeem deeplink ref ", refId, " with result: ", awardResult.ToString("G"));
                }
            }
            else
            {
                Logger.ErrorCh("DeepLinking", 31, "Profile was null.");
            }
        }

        public bool TryHandleDeepLink(string refId)
        {
            var handledDeepLink = false;
            // Example: "open/shop/gem_pack" splits into three segments and opens the shop with the
            // item found for "gem_pack". "Open/SHOP" opens it with a null item. "open/holiday/x"
            // opens the holiday menu and ignores "x". Anything else returns false.
            var deeplink = refId.Split('/');
            
            if (deeplink.Length > 1 && string.Equals(deeplink[0], "open", System.StringComparison.OrdinalIgnoreCase))
            {
                if (string.Equals(deeplink[1], "shop", System.StringComparison.OrdinalIgnoreCase))
                {
                    ShopItemTemplate itemTemplate = null;
                    if (deeplink.Length > 2)
                    {
                        itemTemplate = GameConfigHandler.Instance.Data.GetShopItemById(deeplink[2]);
                    }
                    
                    app.OpenShopWithItem(itemTemplate, "deeplink");
                    handledDeepLink = true;
                }
                else if (string.Equals(deeplink[1], "holiday", System.StringComparison.OrdinalIgnoreCase))
                {
                    app.OpenHolidayMenu();
                    handledDeepLink = true;
                }
            }

            return handledDeepLink;
        }

        /// <summary>
        /// Preserve keeps this method when Unity strips unused code. The result is ignored, so
        /// unknown payloads do nothing, and no analytics are sent.
        /// </summary>
        [Preserve]
        public void OnAction(string actionPayload)
        {
            TryHandleDeepLink(actionPayload);
        }
    }
}
