using System;
using System.IO;

namespace resource
{
	public static class FileManager
	{
		public static bool UseJarSync = true;

		/// <summary>
		/// With append, the new list's entries override matching keys in the current list;
		/// otherwise the new list replaces it.
		/// </summary>
		public static void SetFilelist(FileList fl, bool append)
		{
			if(append && _filelist != null)
			{
				_filelist.Merge(fl);
			}
			else
			{
				_filelist = fl;
			}
		}
		
		public static FileInfo FindFileInfo(string name)
		{
			return _filelist.GetFileInfo(name);
		}

		public static FileList GetFileList()
		{
			return _filelist;
		}

		public static bool IsLoadAllFileSync = true;
		public static bool IsLoadAllAnimSync = false;
		public static bool IsLoadAllImageSync = false;

		public static bool HasFileInfo(string name)
		{
			return _filelist.GetFileInfo(name) != null;
		}

		/// <summary>
		/// A cached URL takes precedence over the download URL. A synchronous file load needs a
		/// file or jar URL, is_fastest, and a true IsLoadFileSync. Bundles get load_ab_async only
		/// when not fastest.
		/// </summary>
		public static LoadingConfig GetLoadConfig(FileInfo info, bool is_fastest)
		{
			var rel_pathname = info.rel_pathname;
			var url = CacheManager.GetCachedUrl(info.rel_pathname);
			if(url == null)
			{
				url = info.GetDownloadUrl();
			}

			bool is_ab, is_compress;
			IsAssetBundle(info.rel_pathname, out is_ab, out is_compress);

			bool support_file_sync = IsSupportLoadFileSync(url);
			bool load_file_sync = support_file_sync && (is_fastest!=false) && IsLoadFileSync(rel_pathname);

			var config = new LoadingConfig
			{
				is_ab = is_ab,
				is_compress = is_compress,
				is_remote = url.StartsWith("http"),
				url = url,
				support_file_sync = support_file_sync,
				load_file_sync = load_file_sync,
			};

			if(is_ab)
			{
				if(!is_fastest)
					config.load_ab_async = true;
			}

			return config;
		}

		/// <summary>
		/// Bundle status comes only from the extension, which must be one of .ab, .sdr, .ani,
		/// .mesh, .mat, .tex or .lm.
		/// </summary>
		public static void IsAssetBundle(string pathname, out bool is_ab, out bool is_compress)
		{
			is_ab = is_compress = false;

			var ext = Path.GetExtension(pathname);
			if(ext == ".ab")
			{
				is_ab = true;
			}
			else if(ext == ".sdr")
			{
				is_ab = true;
			}
			else if(ext == ".ani")
			{
				is_ab = true;
			}
			else if(ext == ".mesh")
			{
				is_ab = true;
			}
			else if(ext == ".mat")
			{
				is_ab = true;
			}
			else if(ext == ".tex")
			{
				is_ab = true;
			}
			else if(ext == ".lm")
			{
				is_ab = true;
			}
		}

		public static bool IsSupportLoadFileSync(string url)
		{
			bool support = 
				 url.StartsWith("file:///")
				 || (UseJarSync && url.StartsWith("jar:file:///"))
				;
			return support;
		}

		/// <summary>
		/// With IsLoadAllFileSync true, which is its default, every path qualifies. Otherwise only
		/// .ani files under animat/ qualify when IsLoadAllAnimSync is set, and icons/ files qualify
		/// when IsLoadAllImageSync is set or the path starts with icons/bg_loading.
		/// </summary>
		public static bool IsLoadFileSync(string rel_pathname)
		{
			if(IsLoadAllFileSync)
			{
				return true;
			}

			if(rel_pathname.StartsWith("animat/"))
			{
				if(IsLoadAllAnimSync)
				{
					if(rel_pathname.EndsWith(".ani"))
					{
						return true;
					}
				}

				return false;
			}

			if(rel_pathname.StartsWith("icons/"))
			{
				if(IsLoadAllImageSync)
				{
					return true;
				}
				else if(rel_pathname.StartsWith("icons/bg_loading"))
				{
					return true;
				}

				return false;
			}

			return false;
		}

		public static bool IsValidUrl(string url)
		{
			return url.StartsWith("http") 
				|| url.StartsWith("file:")
				|| url.StartsWith("jar:")
				;
		}

		public static bool DumpUnDone = false;

		public static byte[] ReadAllBytes(string url, string rel_pathname, bool from_url)
		{
			string fname = null;
			byte[] ret = null;
			if(url.StartsWith("file:///"))
			{
				fname = url.Substring(8);
				if(File.Exists(fname))
				{
					ret = File.ReadAllBytes(fname);
				}
			}
			else if(url.StartsWith("jar:file:///"))
			{
				// For jar URLs the URL itself is not used; the bytes come from the relative path
				// under local_assets/.
				fname = "local_assets/" + rel_pathname;
				ret = App.sdk.getBytes(fname);
			}

			// URLs with any other scheme also reach here with ret null.
			if(from_url && ret == null)
			{
				Log.LogError("ReadAllBytes 失败, 未知的 url:{0}, fname:{1}", url, fname);
			}

			return ret;
		}

		public static bool IsFileExist(string url, string rel_pathname)
		{
			string fname;

			if(url.StartsWith("file:///"))
			{
				fname = url.Substring(8);
				return File.Exists(fname);
			}
			else if(url.StartsWith("jar:file:///"))
			{
				fname = "local_assets/" + rel_pathname;
				return App.sdk.CallSDKFuncBool("IsAssertExit", fname);
			}

			return false;
		}

		private static FileList _filelist = null;
	}
}
