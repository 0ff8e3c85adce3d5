/*
 * Runs a config update as a coroutine. UpdateConfigs sends the client's name, version, checksum
 * and variant for each handle, then for each server entry that matches a handle and differs in
 * version or checksum it fetches the content and adds a ConfigLoader to the caller's queue. The
 * caller owns the queue and applies it. Every request carries the app version, and every response
 * header is accepted.
 */
using System.Collections;
using System.Collections.Generic;
using pelvotro.cms;
using pelvotro.cms.model;
using pelvotro.rpc;

namespace pelvotro.pangolin
{
    /// <summary>
    /// The CMS service: tells the server which config versions the client runs and fetches the ones
    /// the server has newer; each arrives as a ConfigLoader, applied at the next visit to the main menu.
    /// </summary>
    public class PangolinCmsService : AbstractRpcService<BatchRequestHeader, BatchResponseHeader, RequestHeader, ResponseHeader>
    {
        public override string ServiceName
        {
            get { return "cms"; }
        }

        protected override void PopulateBatchRequestHeader(BatchRequestHeader header)
        {
        }

        protected override void PopulatePreRequestHeader(RequestHeader header, IAuditCommand cmd)
        {
            header.clientVersion = AppConfig.APP_VERSION;
        }

        protected override bool ReceivedBatchResponseHeader(BatchResponseHeader header)
        {
            return true;
        }

        protected override bool ReceivedResponseHeader(ResponseHeader header)
        {
            return true;
        }

        public IEnumerator UpdateConfigs(Queue<ConfigLoader> pendingConfigLoaders, params ConfigHandleBase[] handles)
        {
            // Null fields go out as empty strings.
            var clientInfos = new CMSMetaInfo[handles.Length];
            for (int i = 0; i < handles.Length; i++)
            {
                clientInfos[i] = new CMSMetaInfo
                {
                    type = handles[i].Name,
                    version = handles[i].Version ?? string.Empty,
                    checksum = handles[i].Checksum ?? string.Empty,
                    variant = handles[i].PreferredVariant ?? string.Empty
                };
            }

            var metaInfo = new GetCMSMetaInfoCommand(clientInfos) { PlayerRegistrationDate = DeviceSettings.RegistrationTimestamp };
            yield return ExecuteCoroutine(metaInfo);

            // With no response the queue is left untouched.
            if (metaInfo.response == null)
                yield break;

            foreach (CMSMetaInfo serverInfo in metaInfo.response.serverCmsMetaInfos)
            {
                ConfigHandleBase handle = System.Array.Find(handles, h => h.Name == serverInfo.type);
                // Matched by name; server types without a handle are skipped, and variant is not
                // compared. Client version 3 with checksum a against server 3 with b is fetched;
                // identical pairs are skipped.
                if (handle == null || (serverInfo.version == handle.Version && serverInfo.checksum == handle.Checksum))
                    continue;

                var content = new GetCMSCommand(serverInfo.type);
                // Each changed config is fetched in turn, waiting for one before asking for the
                // next.
                yield return ExecuteCoroutine(content);

                // A missing payload skips only that config; the rest are still processed.
                if (content.response != null && content.response.payload != null)
                {
                    Logger.InfoCh("cms", "Queued", serverInfo.type, "version", serverInfo.version, "variant", serverInfo.variant);
                    pendingConfigLoaders.Enqueue(new ConfigLoader(handle, serverInfo, content.response.payload));
                }
            }
        }
    }
}
