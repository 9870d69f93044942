/*
 * Why a file-list entry cannot be loaded: CacheManager.GetLostedFiles sets it on every lost entry,
 * and DownloadItem refuses entries that are not None.
 */
namespace resource
{
	public enum LostType
	{
		None,
		NotLoad,
		PreviewVer,
		ResVer,
	}
}
