/*
 * Stand-in for the resource CDN: at start it publishes every directory under Assets/Cdn. A folder named with
 * a bundle extension (".ab", ".sdr" ...) becomes one bundle file, a zip archive of its files; a
 * file under share_data/ is published gzip-compressed, as the client decompresses share data;
 * other files go as they are. Each directory gets its filelist, one line a file
 * ("rel_pathname,version,size,res_ver,pv"; the version is a hash of the published bytes, res_ver
 * is 0, pv the preview version: N for a name tagged "--pvN", else 1), under every name
 * a client may ask for: per language found in the file names' "--l<lang>" tags (files tagged for
 * another language are left out) and per texture quality. Files are served at
 * /cdn/<dir>/<rel_pathname>, the filelist also with the ".<version>.VERSION" suffix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

public static class Cdn
{
    static readonly string[] BundleExts = { ".ab", ".sdr", ".ani", ".mesh", ".mat", ".tex", ".lm" };

    /// <summary>Published files by "dir/rel_pathname".</summary>
    static readonly Dictionary<string, byte[]> s_Files = new Dictionary<string, byte[]>();

    /// <summary>The filelist version of each published directory.</summary>
    public static readonly Dictionary<string, string> FlistVersions = new Dictionary<string, string>();

    public static void Publish(string root)
    {
        if (!Directory.Exists(root)) return;
        var langs = new HashSet<string>();
        var dirs = new Dictionary<string, SortedDictionary<string, byte[]>>();
        foreach (var dir in Directory.GetDirectories(root))
        {
            var files = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
            Collect(dir, "", files);
            dirs[Path.GetFileName(dir)] = files;
            foreach (var rel in files.Keys) langs.UnionWith(Tags(rel).Where(t => t.StartsWith("l")).Select(t => t.Substring(1)));
        }
        if (langs.Count == 0) langs.Add("cn");
        foreach (var kv in dirs)
        {
            var all = new StringBuilder();
            foreach (var lang in langs)
            {
                var sb = new StringBuilder();
                foreach (var f in kv.Value)
                {
                    var lt = Tags(f.Key).FirstOrDefault(t => t.StartsWith("l"));
                    if (lt != null && lt != "l" + lang) continue;
                    var pv = Tags(f.Key).FirstOrDefault(t => t.StartsWith("pv"));
                    sb.AppendFormat("{0},{1},{2},0,{3}\n", f.Key, Version(f.Value), f.Value.Length, pv == null ? "1" : pv.Substring(2));
                }
                var text = Encoding.UTF8.GetBytes(sb.ToString());
                all.Append(sb);
                var tag = lang == "cn" ? "" : "--l" + lang;
                s_Files[kv.Key + "/filelist" + tag + ".txt"] = text;
                s_Files[kv.Key + "/filelist" + (lang == "cn" ? "--q2" : tag + "-q2") + ".txt"] = text;
            }
            foreach (var f in kv.Value) s_Files[kv.Key + "/" + f.Key] = f.Value;
            FlistVersions[kv.Key] = Version(Encoding.UTF8.GetBytes(all.ToString()));
            Console.WriteLine("Cdn published {0}: {1} files, filelist version {2}", kv.Key, kv.Value.Count, FlistVersions[kv.Key]);
        }
    }

    static void Collect(string dir, string prefix, SortedDictionary<string, byte[]> files)
    {
        foreach (var f in Directory.GetFiles(dir))
        {
            var rel = prefix + Path.GetFileName(f);
            var data = File.ReadAllBytes(f);
            files[rel] = rel.StartsWith("share_data/") ? Gzip(data) : data;
        }
        foreach (var d in Directory.GetDirectories(dir))
        {
            var rel = prefix + Path.GetFileName(d);
            if (BundleExts.Contains(Path.GetExtension(d))) files[rel] = Zip(d);
            else Collect(d, rel + "/", files);
        }
    }

    /// <summary>The format tags of a file name: "base_lang--len-q2.txt" gives "len" and "q2".</summary>
    static IEnumerable<string> Tags(string rel)
    {
        var name = Path.GetFileNameWithoutExtension(rel);
        int pos = name.IndexOf("--", StringComparison.Ordinal);
        return pos < 0 ? new string[0] : name.Substring(pos + 2).Split('-');
    }

    static string Version(byte[] data)
    {
        return Convert.ToHexString(SHA256.HashData(data)).Substring(0, 8).ToLowerInvariant();
    }

    static byte[] Gzip(byte[] data)
    {
        var ms = new MemoryStream();
        using (var gz = new GZipStream(ms, CompressionLevel.Optimal)) gz.Write(data, 0, data.Length);
        return ms.ToArray();
    }

    /// <summary>A bundle: a zip archive of the folder's files, in name order, with fixed times.</summary>
    static byte[] Zip(string dir)
    {
        var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create))
        {
            foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
            {
                var entry = zip.CreateEntry(Path.GetRelativePath(dir, f).Replace('\\', '/'));
                entry.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
                using (var s = entry.Open())
                {
                    var data = File.ReadAllBytes(f);
                    s.Write(data, 0, data.Length);
                }
            }
        }
        return ms.ToArray();
    }

    /// <summary>GET /cdn/DIR/REL[.VER.VERSION]; the query (such as a retry count) is ignored.</summary>
    public static void Handle(HttpListenerContext ctx)
    {
        var rel = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).Substring("/cdn/".Length);
        if (rel.EndsWith(".VERSION"))
        {
            var cut = rel.LastIndexOf('.', rel.Length - ".VERSION".Length - 1);
            rel = rel.Substring(0, cut);
        }
        byte[] data;
        if (s_Files.TryGetValue(rel, out data)) Program.Reply(ctx, 200, data);
        else Program.Reply(ctx, 404, "not found: " + rel);
    }
}
