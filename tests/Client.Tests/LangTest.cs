/*
 * Checks string lookup and formatting in Lang, and reads the build settings in a fresh,
 * collectible AssemblyLoadContext. That gives a copy of the assembly whose static state has not
 * been loaded yet by other tests in the process. Values set in that copy do not reach this one, so
 * lang_id is set again here before the number checks.
 */
namespace ClientTests;

using System.IO;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

[Collection("PlayerLoop")]
public class LangTest
{
    [Fact]
    public void LoadedStringsFormatAndMissingIdsShowBraced()
    {
        // Spaces around "=" are trimmed, lines starting with # are skipped, and a backslash-n in a
        // value becomes a line break.
        Lang.LoadString("lt_hello = Hi {0}\n# note\nlt_two=A\\nB\nlt_bad=x {1}");
        Assert.Equal("Hi Tom", Lang.GetString("lt_hello", "Tom"));
        Assert.Equal("A\nB", Lang.GetString("lt_two"));
        Assert.Equal("{lt_none}", Lang.GetString("lt_none"));
        Assert.Equal('{', Lang.FirstChar("lt_none"));
        // The text has a {1} slot but only one argument is given, so formatting fails. The braced
        // id is shown and a "lost id" error is recorded.
        Assert.Equal("{lt_bad}", Lang.GetString("lt_bad", 1));
        Assert.Contains(MyExpception.ErrorList, s => s.Contains("lost id:lt_bad"));

        // A widget's id shows braced too before the UI strings are loaded (in a fresh load,
        // where none are).
        var pool = new AssemblyLoadContext(null, true).LoadFromAssemblyPath(typeof(mygui2.UIResPool).Assembly.Location).GetType("mygui2.UIResPool");
        var loader = pool.GetProperty("instance").GetValue(null);
        // The fresh copy's UI pool has loaded no strings, so the id comes back braced.
        Assert.Equal("{lt_none}", pool.GetMethod("LangFromId").Invoke(loader, new object[] { null, "lt_none" }));
    }

    [Fact]
    public void NumbersFollowTheBuildLanguage()
    {
        string dir = Path.Combine(Path.GetTempPath(), "client_lang_" + Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        // Application.Configure points the client's paths at this folder, so the fresh copy reads
        // this builder config.
        File.WriteAllText(Path.Combine(dir, "builder_config.txt"), "lang_id=tw\nly_name=kl\nlocal_version=2.0.1\nis_shenhe=1\n");
        Application.Configure(dir, dir, Path.Combine(dir, "data"), Path.Combine(dir, "cache"));
        // The settings are read once a process, maybe already by another test: read them in a fresh load.
        var config = new AssemblyLoadContext(null, true).LoadFromAssemblyPath(typeof(BuilderConfig).Assembly.Location).GetType("BuilderConfig");
        // The version and ly_name are joined with an underscore.
        Assert.Equal("2.0.1_kl", config.GetMethod("GetVersionAndLianYun").Invoke(null, null));
        Assert.Equal(1, config.GetField("is_shenhe").GetValue(null));
        BuilderConfig.lang_id = "tw";
        // With lang_id "tw", 3 maps to a character, while 10 has no mapping and gives "?".
        Assert.Equal("叁", Lang.ChineseNum(3));
        Assert.Equal("?", Lang.ChineseNum(10));
    }
}
