namespace pelvotro.cms
{
	/// <summary>The calls of the CMS service (the rpc type code of each request).</summary>
	public enum CMSType
	{
		GetCMS = 1,
		GetCMSMetaInfo = 2,
	}
}
