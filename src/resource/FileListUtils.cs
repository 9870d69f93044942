/*
 * Reads and writes the file-list text. Each line describes one file:
 *     rel_pathname,version,size[,res_ver[,pv]]
 * for example "data/ui/ui_server_panel.ab,17,20480,1.02,0". res_ver is written like "1.02" and
 * read with ParseVer. Blank lines and lines starting with '#' are skipped. A later line for the
 * same path replaces the earlier one, so the local list can be updated by appending lines. A
 * malformed line makes the parse fail: null for a list with a skip prefix argument (FileList),
 * a FormatException for the local cache list (CacheManager deletes that file).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace resource
{
	public static class FileListUtils
	{
		/// <summary>
		/// Returns the entries keyed by rel_pathname, each with basepath base_path. Paths starting
		/// with skip_prefix are left out. Returns null (and logs the line) when a line is malformed.
		/// </summary>
		public static Dictionary<string, FileInfo> ParseFilelist(string base_path, string text, string skip_prefix)
		{
			try
			{
				return Parse(base_path, text, skip_prefix);
			}
			catch (FormatException ex)
			{
				Log.LogError("ParseFilelist, {0}", ex.Message);
				return null;
			}
		}

		/// <summary>
		/// The local cache list: throws a FormatException naming the malformed line, so the reader
		/// can drop the file.
		/// </summary>
		public static Dictionary<string, FileInfo> ParseFilelist(string base_path, string text)
		{
			return Parse(base_path, text, null);
		}

		static Dictionary<string, FileInfo> Parse(string base_path, string text, string skip_prefix)
		{
			if (text == null)
				throw new FormatException("no text");

			var dict = new Dictionary<string, FileInfo>();
			int line_no = 0;
			foreach (var raw in text.Split('\n'))
			{
				++line_no;
				var line = raw.Trim();
				if (line.Length == 0 || line[0] == '#')
					continue;

				var toks = line.Split(',');
				var info = new FileInfo();
				try
				{
					if (toks.Length < 3 || toks.Length > 5 || toks[0].Length == 0 || toks[1].Length == 0)
						throw new FormatException("need rel_pathname,version,size[,res_ver[,pv]]");
					SetPathname(info, toks[0]);
					info.version_str = toks[1];
					info.size = int.Parse(toks[2], CultureInfo.InvariantCulture);
					info.res_ver = toks.Length > 3 ? ParseVer(toks[3]) : 0;
					info.pv = toks.Length > 4 ? int.Parse(toks[4], CultureInfo.InvariantCulture) : 0;
				}
				catch (Exception ex)
				{
					throw new FormatException(string.Format("bad line {0}: {1}, error:{2}", line_no, line, ex.Message));
				}

				if (skip_prefix != null && info.rel_pathname.StartsWith(skip_prefix))
					continue;
				info.basepath = base_path;
				dict[info.rel_pathname] = info;
			}
			return dict;
		}

		/// <summary>
		/// Sets rel_pathname and splits the file name into basename, ext and the format tags that
		/// follow a double dash ("base_lang--len-q2.txt": "base_lang", ".txt", "-len" and "-q2").
		/// </summary>
		static void SetPathname(FileInfo info, string pathname)
		{
			info.rel_pathname = pathname;
			string fname = pathname.Substring(pathname.LastIndexOf('/') + 1);
			int dot = fname.LastIndexOf('.');
			info.ext = dot < 0 ? "" : fname.Substring(dot);
			info.basename = dot < 0 ? fname : fname.Substring(0, dot);
			int pos = info.basename.IndexOf("--");
			if (pos > 0)
			{
				info.fmts = new List<string>();
				foreach (var tag in info.basename.Substring(pos + 2).Split('-'))
					info.fmts.Add("-" + tag);
				info.basename = info.basename.Substring(0, pos);
			}
		}

		public static string FormatLine(string rel_pathname, string version_str, int size)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}\n", rel_pathname, version_str, size);
		}

		public static string SaveLocalFilelist(Dictionary<string, FileInfo> list)
		{
			var sb = new StringBuilder();
			foreach (var info in list.Values)
				sb.Append(FormatLine(info.rel_pathname, info.version_str, info.size));
			return sb.ToString();
		}

		/// <summary>
		/// Reads a dotted version as a number, two decimal digits per part after the first:
		/// "1.02" gives 102, "7" gives 7, "2.1.3" gives 20103. Null or empty gives 0 (no limit).
		/// </summary>
		public static uint ParseVer(string s)
		{
			uint ver = 0;
			if (string.IsNullOrEmpty(s))
				return ver;
			foreach (var part in s.Split('.'))
				ver = ver * 100 + uint.Parse(part, CultureInfo.InvariantCulture);
			return ver;
		}
	}
}
