/*
 * Callback run once a download item has finished (DownloadItem.SetCallback).
 */
namespace resource
{
	public delegate void ItemLoadedCallback(DownloadItem item);
}
