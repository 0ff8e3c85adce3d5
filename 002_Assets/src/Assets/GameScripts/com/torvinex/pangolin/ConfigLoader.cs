using pelvotro.cms.model;

namespace pelvotro.pangolin
{
    /// <summary>
    /// A config the CMS sent, waiting to be applied: Apply saves it as the handle's cached copy and
    /// makes it the running config (the handles drop configs that are not compatible with this app).
    /// </summary>
    public class ConfigLoader
    {
        public readonly CMSMetaInfo ServerInfo;

        private readonly ConfigHandleBase handle;
        private readonly byte[] content;

        public ConfigLoader(ConfigHandleBase handle, CMSMetaInfo serverInfo, byte[] content)
        {
            this.handle = handle;
            ServerInfo = serverInfo;
            this.content = content;
        }

        public void Apply()
        {
            handle.Save(content);
            handle.Set(content);
        }
    }
}
