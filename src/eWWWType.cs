/// <summary>
/// How ResourceLoadManager fetches a file: WEB_HTTP_CACHE reuses what an earlier request for the
/// same address fetched.
/// </summary>
public enum eWWWType
{
	WEB_HTTP,
	WEB_HTTP_CACHE,
}
