// Stand-in for the game server's CMS service ("cms", see GameServer): the configs it serves, by type (the config class's
// name: GameConfig, LangConfig), each as the Valvivex bytes a client caches with its version; none until one is put
// there. GetCMSMetaInfo answers the type, version and checksum of each config held, GetCMS the bytes of one. Not the
// real service: no variants, A/B tests, patches or download urls.
using System.Collections.Generic;
using pelvotro.cms;
using pelvotro.cms.model;
using valvivex;

namespace Pangolin.Server
{
    public class Cms
    {
        public const string Service = "cms";

        readonly Dictionary<string, CMSMetaInfo> infos = new Dictionary<string, CMSMetaInfo>();
        readonly Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();

        public Cms(GameServer server)
        {
            server.CmsHandlers[(int)CMSType.GetCMSMetaInfo] = (request, account) =>
            {
                lock (infos) return new GetCMSMetaInfoResp { serverCmsMetaInfos = new List<CMSMetaInfo>(infos.Values).ToArray() }.ToBytes();
            };
            server.CmsHandlers[(int)CMSType.GetCMS] = (request, account) =>
            {
                string type = ProtoItem.FromBytes<GetCMSReq>(request.body).cmsType;
                lock (infos) return new GetCMSResp { payload = contents[type], checksum = infos[type].checksum }.ToBytes();
            };
        }

        /// <summary>Serves this config from now on in place of any other of its type.</summary>
        public void Put(string type, string version, byte[] content)
        {
            lock (infos)
            {
                infos[type] = new CMSMetaInfo { type = type, version = version, checksum = ChecksumCalculator.Calc(content) };
                contents[type] = content;
            }
        }
    }
}
