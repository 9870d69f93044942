/*
 * Checks that a saved quality preset and music switch are read back on the next start of the
 * player. It also checks that in-process level changes are clamped to 1..3, each level setting its
 * own config limits.
 */
namespace ClientTests;

using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Quality presets and saved settings: the preset and the config2 settings saved on one start are
/// applied on the next; presets are clamped to 1..3.
/// </summary>
[Collection("PlayerLoop")]
public class QualityTest
{
    [Fact]
    public void SavedPresetAndSettingsApplyOnTheNextStart()
    {
        string data;
        using (var run = new PlayerRun())
        {
            Assert.True(run.WaitFor("SetDefaultQuality, def_level:"), run.Log);
            Assert.True(run.WaitFor("[STATE]LoginControl.Start"), run.Log);
            Assert.DoesNotContain("当前质量级别不正确", run.Log);
            run.Quit();
            data = run.DataDir;
        }
        // What the settings screen saves: preset 1 and the music switched off.
        var prefs = Path.Combine(data, "PlayerPrefs.txt");
        var text = File.ReadAllText(prefs);
        Assert.Contains("music_enable=True", text);
        // Switches the music off and appends quality_level 1, in the same tab-separated layout as
        // the file's other records, before the second start reads this folder.
        File.WriteAllText(prefs, text.Replace("music_enable=True", "music_enable=False") + "i\tquality_level\t1\n");
        using (var run = new PlayerRun(null, data))
        {
            Assert.True(run.WaitFor("quality_level:1,"), run.Log);
            Assert.True(run.WaitFor("[STATE]LoginControl.Start"), run.Log);
            // Gives the player two seconds in which music would start if it were still on.
            run.Send("wait 2");
            Assert.DoesNotContain("[audio] music", run.Screen());
            run.Quit();
        }
    }

    [Fact]
    public void PresetsAreClampedAndSaved()
    {
        // A fresh config keeps values left by other tests from hiding what each level sets.
        BaseApp.config = new BaseConfig();
        BaseMM.quality.SetQualityLevel(5, false);
        Assert.Equal(3, BaseMM.quality.QualityLevel);
        Assert.Equal(20, BaseApp.config.max_3d_model);
        Assert.Equal(3, PlayerPrefs.GetInt("quality_level"));
        BaseMM.quality.AddQualityLevel(-1, false);
        Assert.Equal(15, BaseApp.config.max_3d_model);
        Assert.False(BaseApp.config.show_ex_effect);
        // From level 2, adding -5 gives -3, which clamps to the lowest level, 1.
        BaseMM.quality.AddQualityLevel(-5, false);
        Assert.Equal(1, BaseMM.quality.QualityLevel);
        Assert.Equal(10, BaseApp.config.max_3d_model);
        Assert.False(BaseApp.config.show_shadow);
        Assert.Equal(1, PlayerPrefs.GetInt("quality_level"));
    }
}
