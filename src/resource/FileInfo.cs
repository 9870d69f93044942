/*
 * One entry of a file list: where the file is served from (basepath + rel_pathname), its version,
 * size, data version (res_ver) and preview version (pv), and the parts of its name that FileList
 * indexes. A name such as "share_data/lang/base_lang--len-q2.txt" has basename "base_lang", ext
 * ".txt" and the format tags "-len" and "-q2" (the tags follow a double dash). The cache fields
 * valid, lost_type and lost_msg are kept by CacheManager.
 */
using System.Collections.Generic;

namespace resource
{
	public class FileInfo
	{
		public string basepath;
		public string rel_pathname;
		public string basename;
		public string ext;
		/// <summary>
		/// Format tags of the name, each with its leading dash; null when the name has none.
		/// </summary>
		public List<string> fmts;
		public string version_str;
		public int size;
		public uint res_ver;
		public int pv;

		public bool valid;
		public LostType lost_type;
		public string lost_msg;
		public bool is_dynamic_added;

		public string GetDownloadUrl()
		{
			return basepath + rel_pathname;
		}

		/// <summary>
		/// Same version and size. Version "0" marks an invalidated copy and never matches.
		/// </summary>
		public bool IsVersionMatch(FileInfo other)
		{
			return other != null && version_str != "0" && version_str == other.version_str && size == other.size;
		}

		public string VersionInfo
		{
			get { return string.Format("{0}, ver:{1}, size:{2}, res_ver:{3}, pv:{4}", rel_pathname, version_str, size, res_ver, pv); }
		}

		public override string ToString()
		{
			return VersionInfo + ", lost:" + lost_type;
		}
	}
}
