/*
 * Tests SoundManager by looking at the children it creates under a scene root named SoundManager.
 * One test runs a whole player process and polls its screen for the start music. The other tests
 * run in-process, step frames through SharedContent and read the AudioSource components directly.
 */
namespace ClientTests;

using System.Linq;
using resource;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Music and sounds: the start's music on the loading screen, background swaps, click sounds,
/// and the voice limits.
/// </summary>
[Collection("PlayerLoop")]
public class SoundTest
{
    static Transform Root()
    {
        return PlayerLoop.SceneRoots().Last(r => r.name == "SoundManager").transform;
    }

    static int Voices(string name)
    {
        // Destroyed voices are flushed first so that they are not counted among the root's
        // children.
        PlayerLoop.FlushDestroyed();
        // A null name counts every child whose name starts with "sound ", which is every voice;
        // any other name counts only exact matches.
        return Root().Cast<Transform>().Count(t => name == null ? t.name.StartsWith("sound ") : t.name == name);
    }

    [Fact]
    public void MusicPlaysFromTheStart()
    {
        using (var run = new PlayerRun())
        {
            Assert.True(run.WaitFor("[STATE]LoginControl.Start"), run.Log);
            string screen = run.Screen();
            // The music can start a few frames after LoginControl.Start, so up to 60 more screens
            // are read before the assertion.
            for (int i = 0; i < 60 && !screen.Contains("[audio] music: ac_90008, volume 1.00, loop"); i++) screen = run.Screen();
            Assert.Contains("[audio] music: ac_90008, volume 1.00, loop", screen);
            run.Quit();
        }
    }

    [Fact]
    public void BackgroundFadesInAndOutAndClicksPlayTheirSound()
    {
        SharedContent.Open();
        SoundManager.Init();
        // Background 0 stops the music, as the end of this test shows, so the test starts from
        // silence.
        SoundManager.PlayBackground(0, true);
        var music = Root().Find("music").GetComponent<AudioSource>();
        SoundManager.PlayBackground(90008, true);
        Assert.True(SharedContent.Until(() => music.isPlaying && music.volume == 1));
        Assert.Equal("ac_90008", music.clip.name);
        SoundManager.PlayBackground(0, true);
        Assert.True(SharedContent.Until(() => !music.isPlaying));

        App.UpdateCount++;
        UISoundHelper.OnClickStart(new GameObject("btn_start").AddComponent<Button>());
        AudioSource voice = null;
        Assert.True(SharedContent.Until(() => (voice = Root().Find("sound 50010")?.GetComponent<AudioSource>()) != null && voice.isPlaying));
        Assert.Equal("ac_50010", voice.clip.name);
        SoundManager.SoundEnable = false;
        Assert.True(voice.mute);
        SoundManager.SoundEnable = true;
        Assert.False(voice.mute);
    }

    [Fact]
    public void StopWinsOverABackgroundStillLoading()
    {
        SharedContent.Open();
        SoundManager.Init();
        SoundManager.PlayBackground(0, true);
        var music = Root().Find("music").GetComponent<AudioSource>();
        SoundManager.PlayBackground(90008, true);
        // The stop is sent while the bundle for 90008 is still loading, and it must still hold
        // after that load has finished.
        SoundManager.PlayBackground(0, true);
        var bundle = BundleManager.GetBundle<AudioBundle>(AudioBundle.GetResName(90008));
        Assert.True(SharedContent.Until(() => bundle.IsDone));
        // Sixty frames of 1/30 s add up to two seconds, which gives the finished load time to
        // start the music if the stop had been lost.
        for (int i = 0; i < 60; i++) SharedContent.Frame(1f / 30);
        Assert.False(music.isPlaying);
    }

    [Fact]
    public void FarSceneSoundsAreDroppedAndVoicesCapped()
    {
        SharedContent.Open();
        SoundManager.Init();
        // At distance 10.5 the sound is dropped and both overloads return null. The point (0, 6,
        // 8) lies exactly 10 from the origin, so that sound plays.
        Assert.Null(SoundManager.PlaySound(1, new Vector3(0, 0, 10.5f), 50017, false));
        Assert.Null(SoundManager.PlaySound(1, new GameObject("far").transform, new Vector3(0, 0, 10.5f), 50017, true));
        Assert.NotNull(SoundManager.PlaySound(1, new Vector3(0, 6, 8), 50017, false));
        for (int i = 0; i < 4; i++) SoundManager.PlayUISound(50017);
        // Four plays of the same id leave only three voices.
        Assert.Equal(3, Voices("sound 50017"));
        for (int id = 1; id <= 12; id++) SoundManager.PlayUISound(id);
        // Twelve more distinct ids bring the total to ten voices, which is the overall cap.
        Assert.Equal(10, Voices(null));
    }
}
