/*
 * Lets the owner of a download item name the objects to load from it (PreloadResPack).
 */
using System.Collections.Generic;

namespace resource
{
	public delegate void GetPreloadInfos(DownloadItem item, List<PreloadInfo> infos);
}
