/*
 * Indexes every entry of a parsed file list in four tables, so a resource can be found by full
 * relative path, by path with format tags removed, by bare file name, or by short bundle name. The
 * static part builds the list's file name from BuilderConfig.lang_id and the texture quality.
 * Parse fills the tables as a coroutine and logs all key collisions in one error message.
 * GetFileInfo searches the tables in a fixed order, and Merge lets a later list override an
 * earlier one.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using UnityEngine;

namespace resource
{
	public class FileList
	{
		/// <summary>
		/// Stores the computed name in the static Filename, which all instances share.
		/// </summary>
		public static void SetQuality(int tex_quality)
		{
			Filename = GetFilename (tex_quality);
			Log.LogInfo("FileList.SetQuality, lang_id:{0}, tex_quality:{1}, fname:{2}", BuilderConfig.lang_id, tex_quality, Filename);
		}


		public static string GetFilename(int tex_quality)
		{
			var fmt = GetNameFormat(BuilderConfig.lang_id, tex_quality);
			string fname = "filelist" + fmt + ".txt";

			return fname;
		}

		/// <summary>
		/// Examples: "cn" with quality 1 gives "", so "filelist.txt"; "cn" with 2 gives
		/// "filelist--q2.txt"; "en" with 1 gives "filelist--len.txt"; "en" with 2 gives
		/// "filelist--len-q2.txt". Any quality other than 1 takes the q2 branch.
		/// </summary>
		static string GetNameFormat(string lang_id, int tex_quality)
		{
			if(lang_id == "cn")
			{
				if(tex_quality == 1)
					return "";
				else
					return "--q2";
			}
			else
			{
				if(tex_quality == 1)
					return "--l" + lang_id;
				else
					return "--l" + lang_id + "-q2";
			}
		}
		public static string Filename = null;

		public bool HasError { get; private set; }

		/// <summary>
		/// Static pairs of format tags. An entry that carries a key tag but not its paired value is
		/// left out of every index except the full-path one.
		/// </summary>
		public static StringDictionary Formats = null;
		public Dictionary<string, FileInfo> rel_pathname_map = new Dictionary<string, FileInfo>();
		private Dictionary<string, FileInfo> uni_pathname_map = new Dictionary<string, FileInfo>();
		private Dictionary<string, FileInfo> short_name_map = new Dictionary<string, FileInfo>();
		private Dictionary<string, FileInfo> fname_map = new Dictionary<string, FileInfo>();
		bool _has_same_key = false;

		/// <summary>
		/// The first entry stored under a key wins. A later entry with the same key is not added;
		/// it is only written to sb and flagged in _has_same_key.
		/// </summary>
		private bool AddToMap(Dictionary<string, FileInfo> map, string key, FileInfo info, StringBuilder sb)
		{
			FileInfo ret;
			if( map.TryGetValue(key, out ret) )
			{
				_has_same_key = true;
				sb.AppendFormat("  key:{0}, 位置1: {1}, 位置2: {2}\n", key, ret.rel_pathname, info.rel_pathname);
				return false;
			}

			map.Add(key, info);
			return true;
		}

		public IEnumerator Parse(string base_path, string text, string skip_prefix)
		{
			HasError = false;
			var dic = FileListUtils.ParseFilelist(base_path, text, skip_prefix);
			if(dic == null)
			{
				HasError = true;
				yield break;
			}

			_has_same_key = false;

			var sb = new StringBuilder();
			sb.AppendFormat("检测到资源重复:\n");

			int n = 0;
			foreach(var mi in dic.Values)
			{
				var rel_pathname = mi.rel_pathname;
				// Full paths are indexed before the format check, so entries that the check skips
				// are still indexed here. A repeated path overwrites the earlier entry and is not
				// reported.
				rel_pathname_map[rel_pathname] = mi;

				// 去掉 format 优化

				string key;
				var fmts = mi.fmts;
				if(fmts != null)
				{
					if(Formats != null)
					{
						bool f = true;
						foreach(string name in Formats.Keys)
						{
							if( fmts.Contains(name) )
							{
								string name2 = Formats[name];
								if( ! fmts.Contains(name2) )
								{
									f = false;
									break;
								}
							}
						}

						if(!f)
							continue;
					}

					// 记录没有 format 的文件名
					var dir = rel_pathname.Substring(0, rel_pathname.LastIndexOf('/')+1);
					// The directory keeps its trailing slash, so "ui/a/x.png" gives "ui/a/". With
					// no slash, LastIndexOf returns -1 and the directory is empty.
					key = dir + mi.basename + mi.ext;
					AddToMap(uni_pathname_map, key, mi, sb);
				}

				key = mi.basename + mi.ext;
				AddToMap(fname_map, key, mi, sb);

				// Only .ab and .gz entries get a short name, which has no extension.
				if(mi.ext == ".ab" || mi.ext == ".gz")
				{
					key = mi.basename;
					AddToMap(short_name_map, key, mi, sb);
				}

				// ++n passes 100 on the 101st entry, so the coroutine yields at most once per 101
				// entries, and only when FrameTime.IsFrameTimeout is true.
				if(++n > 100)
				{
					n = 0;
					if(FrameTime.IsFrameTimeout)
						yield return null;
				}
			}
			
			if(_has_same_key)
			{
				Log.LogError(sb.ToString());
			}

			yield break;
		}

		public IEnumerable<FileInfo> FindFiles(string prefix)
		{
			using(var e = rel_pathname_map.GetEnumerator())
			while(e.MoveNext())
			{
				var kp = e.Current;
				if(!kp.Key.StartsWith(prefix))
					continue;
				yield return kp.Value;
			}
			yield break;
		}

		public IEnumerable<FileInfo> GetAllFiles()
		{
			using(var e = rel_pathname_map.GetEnumerator())
			while(e.MoveNext())
			{
				var kp = e.Current;
				yield return kp.Value;
			}
			yield break;
		}

		/// <summary>
		/// Entries from other replace same-keyed entries here, with no duplicate reporting.
		/// </summary>
		public void Merge(FileList other)
		{
			foreach(var kp in other.rel_pathname_map)
				rel_pathname_map[kp.Key] = kp.Value;
			foreach(var kp in other.uni_pathname_map)
				uni_pathname_map[kp.Key] = kp.Value;
			foreach(var kp in other.short_name_map)
				short_name_map[kp.Key] = kp.Value;
			foreach(var kp in other.fname_map)
				fname_map[kp.Key] = kp.Value;
		}

		public void SetAllPv(int pv)
		{
			foreach(var value in rel_pathname_map.Values)
			{
				value.pv = pv;
			}
		}

		public void Remove(string rel_pathname)
		{
			rel_pathname_map.Remove(rel_pathname);
		}

		public string Dump()
		{
			var sb = new StringBuilder();
			sb.AppendFormat("FileList.Dump\n");

			sb.AppendFormat("  rel_pathname_map\n");
			foreach(var kp in rel_pathname_map)
			{
				sb.AppendLine( string.Format("    {0} -> {1}", kp.Key, kp.Value.rel_pathname) );
			}

			sb.AppendFormat("  fname_map\n");
			foreach(var kp in fname_map)
			{
				sb.AppendLine( string.Format("    {0} -> {1}", kp.Key, kp.Value.rel_pathname) );
			}

			sb.AppendFormat("  short_name_map\n");
			foreach(var kp in short_name_map)
			{
				sb.AppendLine( string.Format("    {0} -> {1}", kp.Key, kp.Value.rel_pathname) );
			}

			return sb.ToString();
		}

		/// <summary>
		/// Tries full path, then format-free path, short name and file name, so an exact path beats
		/// any shorter match. Returns null when nothing matches.
		/// </summary>
		public FileInfo GetFileInfo(string name)
		{
			FileInfo ret = null;
			if(rel_pathname_map.TryGetValue(name, out ret))
				return ret;

			if(uni_pathname_map.TryGetValue(name, out ret))
				return ret;

			if(short_name_map.TryGetValue(name, out ret))
				return ret;

			if(fname_map.TryGetValue(name, out ret))
				return ret;

			return null;
		}

		public int Count
		{
			get
			{
				return rel_pathname_map.Count;
			}
		}
	}
}
