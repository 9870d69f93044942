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
        Lang.LoadString("lt_hello = Hi {0}\n# note\nlt_two=A\\nB\nlt_bad=x {1}");
        Assert.Equal("Hi Tom", Lang.GetString("lt_hello", "Tom"));
        Assert.Equal("A\nB", Lang.GetString("lt_two"));
        Assert.Equal("{lt_none}", Lang.GetString("lt_none"));
        Assert.Equal('{', Lang.FirstChar("lt_none"));
        Assert.Equal("{lt_bad}", Lang.GetString("lt_bad", 1));
        Assert.Contains(MyExpception.ErrorList, s => s.Contains("lost id:lt_bad"));
    }

    [Fact]
    public void NumbersFollowTheBuildLanguage()
    {
        string dir = Path.Combine(Path.GetTempPath(), "own2_lang_" + Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "builder_config.txt"), "lang_id=tw\nly_name=kl\nlocal_version=2.0.1\nis_shenhe=1\n");
        Application.Configure(dir, dir, Path.Combine(dir, "data"), Path.Combine(dir, "cache"));
        // BuilderConfig reads its file once per process; a fresh copy of the code reads this one.
        var code = new AssemblyLoadContext(null, true).LoadFromAssemblyPath(typeof(BuilderConfig).Assembly.Location);
        var config = code.GetType("BuilderConfig");
        var chinese = code.GetType("Lang").GetMethod("ChineseNum");
        Assert.Equal("2.0.1_kl", config.GetMethod("GetVersionAndLianYun").Invoke(null, null));
        Assert.Equal(1, config.GetField("is_shenhe").GetValue(null));
        Assert.Equal("叁", chinese.Invoke(null, new object[] { 3 }));
        Assert.Equal("?", chinese.Invoke(null, new object[] { 10 }));
    }
}
