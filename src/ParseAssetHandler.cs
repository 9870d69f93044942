/*
 * Handles a downloaded asset bundle in BaseAppLoader.LoadAndParseDatas; plain files go to a
 * ParseDataHandler instead.
 */
public delegate void ParseAssetHandler(resource.DownloadItem item);
