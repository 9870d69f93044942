/*
 * Defines the per-file loading decision that FileManager.GetLoadConfig fills in, plus a name and
 * type pair for preloading.
 */
using UnityEngine;
using System;

namespace resource
{
	public class PreloadInfo
	{
		public string name;
		public Type type;
	}

	public class LoadingConfig
	{
		public bool is_ab;
		public bool is_compress;
		public bool is_remote;
		public string url;
		public bool support_file_sync;
		public bool load_file_sync;
		public bool load_ab_async;
		public PreloadInfo preload;
	}
}
