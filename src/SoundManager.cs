/*
 * Static hub for game audio: one looping background source, a listener that follows a target, and
 * a capped list of SoundInfo voices for scene and interface sounds. Init must run first, because
 * it creates the root, the listener, the music source and the list. A play request creates or
 * reuses a voice at once, then loads its AudioBundle by id and hands over the clip when it is
 * ready; scene sounds beyond the distance limit are dropped. Background changes are queued and
 * played by one coroutine that fades out, swaps the clip and fades in. The enable and mute flags
 * combine into final mute states that are applied to the music and to every voice.
 */
using UnityEngine;
using System;
using System.Collections;
using resource;
using System.Collections.Generic;

public static class SoundManager
{
    /// <summary>
    /// MAX_SOUND caps the voice list, MAX_SAME caps the voices sharing one sound id, and
    /// MAX_DISTANCE_SQ is a squared radius of 10 units around the listener.
    /// </summary>
    const int MAX_SOUND = 10;
    const int MAX_SAME = 3;
    const float MAX_DISTANCE_SQ = 10*10;
    const float CHANGE_VALUME_SPEED = 1;

    static Transform _target;
    static float _height;
    static GameObject _root;
    static AudioListener _ls_bhv;
    static Transform _ls_t;
    static AudioSource _bg_music;
    static List<SoundInfo> _sound_list;

    static GameObject _aduio_setting;

    static bool _sound_enable = true;
    static bool _music_enable = true;
    static bool _mute = false;
    static bool _final_sound_mute = false;
    static bool _final_music_mute = false;

    /// <summary>
    /// Pending background bundles, where a null entry means stop; only _PlayBackground drains it.
    /// </summary>
    static Queue<AudioBundle> _bg_list=new Queue<AudioBundle>();
    static Task _bg_task_play=new Task(true);

    /// <summary>
    /// Last requested background id; repeating it is ignored, and because it starts at 0, a first
    /// request for id 0 does nothing.
    /// </summary>
    static int _bg_last_id;

    public static void Init()
    {
        _root = new GameObject("SoundManager");
        GameObject.DontDestroyOnLoad(_root);
        _ls_bhv = CreateListener("listener");
        _ls_t = _ls_bhv.transform;
        _bg_music = Create2DSound("music");
        _bg_music.loop = true;
        _sound_list = new List<SoundInfo>();
        UpdateOptions();
    }
    public static void LoadAudioSettings()
    {
        Task.Run(_LoadAudioSettings());
    }

    /// <summary>
    /// Waits for the audio_settings download, instantiates it under the root and keeps its child
    /// named scene as the template for 3D voices; on error the template stays null and
    /// Create3DSound builds a plain source.
    /// </summary>
    static IEnumerator _LoadAudioSettings()
    {
        string name = "audio_settings";
        var download = DownloadManager.GetDownload(name);
        while (!download.IsDone)
        {
            yield return null;
        }
        if (!download.HasError)
        {
            GameObject go = GameObject.Instantiate(download.MainObj) as GameObject;
            go.name = name;
            go.transform.parent = _root.transform;
            _aduio_setting = mygui_ext.FindChild(go, "scene");
        }
        yield break;
    }
    public static void SetTarget(Transform t, float height)
    {
        _target = t;
        _height = height;
    }
    /// <summary>
    /// Places the listener _height above the target and turns it to rotate_y about the vertical
    /// axis; without a target nothing moves.
    /// </summary>
    public static void UpdatePos(float rotate_y)
    {
        if(_target)
        {
            _ls_t.position = _target.position + Vector3.up*_height;
            _ls_t.eulerAngles = new Vector3(0, rotate_y, 0);
        }
    }
    static AudioListener CreateListener(string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = _root.transform;
        AudioListener bhv = go.AddComponent<AudioListener>();
        return bhv;
    }
    static AudioSource Create2DSound(string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = _root.transform;
        AudioSource cmp = go.AddComponent<AudioSource>();
        cmp.priority = 0;
        return cmp;
    }

    internal static AudioSource Create3DSound(string name)
    {
        GameObject go;
        AudioSource cmp;
        // The template is copied with its configured AudioSource; the fallback source uses linear
        // rolloff to 20 units with no Doppler.
        if (_aduio_setting != null)
        {
            go = GameObject.Instantiate(_aduio_setting) as GameObject;
            go.name = name;
            cmp = go.GetComponent<AudioSource>();
        }
        else
        {
            go = new GameObject(name);
            cmp = go.AddComponent<AudioSource>();
            cmp.dopplerLevel = 0f;
            cmp.rolloffMode = AudioRolloffMode.Linear;
            cmp.maxDistance = 20f;
        }
        go.transform.parent = _root.transform;
        return cmp;
    }

    static void LoadAudioBundle(int sound_id, bool is_fastest, Action<AudioBundle> callback)
    {
        string res_name = AudioBundle.GetResName(sound_id);
        AudioBundle bundle = BundleManager.GetBundle<AudioBundle>(res_name, is_fastest);
        // A bundle that is already finished calls back synchronously; otherwise a task polls it.
        // In both paths an errored bundle is passed on as null.
        if (bundle.IsDone)
        {
            if (bundle.HasError)
                bundle = null;
            callback(bundle);
        }
        else
            Task.Run(_LoadAudioBundle(bundle, callback));
    }
    static IEnumerator _LoadAudioBundle(AudioBundle bundle,Action<AudioBundle> callback)
    {
        while (!bundle.IsDone)
        {
            yield return 100;
        }
        if (bundle.HasError)
            bundle = null;
        callback(bundle);
        yield break;
    }

    public static bool SoundEnable 
    {
        get
        {
            return _sound_enable;
        }
        set
        {
            if (_sound_enable == value) return;
            _sound_enable = value;
            UpdateOptions();
        }
    }
    public static bool MusicEnable
    {
        get
        {
            return _music_enable;
        }
        set
        {
            if (_music_enable == value) return;
            _music_enable = value;
            UpdateOptions();
        }
    }
    public static bool Mute
    {
        get
        {
            return _mute;
        }
        set
        {
            if (_mute == value) return;
            _mute = value;
            UpdateOptions();
        }
    }
    /// <summary>
    /// Recomputes both final mutes; for example, Mute false with SoundEnable false leaves the music
    /// audible but silences every voice.
    /// </summary>
    static void UpdateOptions()
    {
        _final_music_mute = _mute || !_music_enable;
        _final_sound_mute = _mute || !_sound_enable;
        _bg_music.mute = _final_music_mute;
        foreach (SoundInfo info in _sound_list)
            info.mute = _final_sound_mute;
    }

    /// <summary>
    /// Id 0 queues a null bundle, which fades out the music and ends the playing coroutine; a
    /// failed load also arrives as null and does the same. A load that ends after a newer request
    /// is dropped, so the newest request wins.
    /// </summary>
    public static void PlayBackground(int sound_id, bool bLoop)
    {
        if (_bg_last_id == sound_id)
            return;
        _bg_last_id = sound_id;
        if (sound_id == 0)
        {
            PlayBackground(null);
            return;
        }

        LoadAudioBundle(sound_id, false, bundle => { if (_bg_last_id == sound_id) PlayBackground(bundle); });
    }

    private static void PlayBackground(AudioBundle bundle)
    {
        _bg_list.Enqueue(bundle);
        // Only one playing coroutine runs; a new one starts only after the previous one has ended.
        if(_bg_task_play.IsDone)
        {
            _bg_task_play.Start(_PlayBackground());
        }
    }
    static IEnumerator _PlayBackground()
    {
        AudioSource audio = _bg_music;
        while (true)
        {
            if(_bg_list.Count==0)
            {
                yield return null;
                continue;
            }
            // Every change first fades the current music to 0.
            yield return Task.Call(ChangeVolume(audio, 0, CHANGE_VALUME_SPEED));
            audio.Stop();

            AudioBundle bundle=_bg_list.Dequeue();
            // Requests that arrived during the fade collapse to the newest, so only the last
            // queued bundle is played.
            while(_bg_list.Count>0)
            {
                bundle = _bg_list.Dequeue();
            }
            // A null bundle leaves the music stopped and ends the coroutine; the next request then
            // starts a new one.
            if (bundle == null) break;
            audio.clip = bundle.Clip;
            audio.volume = 0;
            audio.Play();
            yield return Task.Call(ChangeVolume(audio, 1, CHANGE_VALUME_SPEED));
        }
        yield break;
    }
    static IEnumerator ChangeVolume(AudioSource audio,float to,float speed)
    {
        float cur=audio.volume;
        bool is_end=true;
        while(true)
        {
            // Steps cur toward the target once per frame through TweenUtils.NearValue and writes
            // each value to the source until it reports the end.
            is_end = TweenUtils.NearValue(ref cur, to, Time.deltaTime, speed);
            audio.volume = cur;
            if (is_end)
                break;
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// Collects every listed voice with this id, stopped ones included. Once MAX_SAME or more
    /// exist, it returns the one with the earliest time_start (a stopped voice has 0, so it is
    /// picked first) for reuse; otherwise it returns null and a new voice is made.
    /// </summary>
    static SoundInfo FindSameSound(int sound_id)
    {
        SoundInfo[] find = new SoundInfo[MAX_SAME + 1];
        int count = 0;
        foreach(SoundInfo info in _sound_list)
        {
            if (info.sound_id != sound_id) continue;
            find[count++] = info;
        }
        if (count >= MAX_SAME)
        {
            SoundInfo most = find[0];
            for(int i=1;i<count;i++)
            {
                if (find[i].time_start < most.time_start)
                    most = find[i];
            }
            return most;
        }
        return null;
    }
    /// <summary>
    /// At MAX_SOUND voices, removes and destroys the one with the latest time_end, with ties going
    /// to the later entry; a looping voice's far end time makes it go first.
    /// </summary>
    static void RemoveOverSound()
    {
        if (_sound_list.Count < MAX_SOUND) 
            return;
        SoundInfo most = null;
        foreach (SoundInfo info in _sound_list)
        {
            if (most != null && info.time_end< most.time_end) continue;
            most = info;
        }
        if(most!=null)
        {
            _sound_list.Remove(most);
            most.Destroy();
        }
    }
    public static void RemoveAllSounds()
    {
        foreach (SoundInfo info in _sound_list)
        {
            info.Destroy();
        }
        _sound_list.Clear();
    }

    static bool CheckDistance(Vector3 pos)
    {
        // Compares squared distances; for example, a sound 8 units away gives 64 ≤ 100 and plays,
        // while one 11 units away gives 121 and is dropped.
        return (pos - _ls_t.position).sqrMagnitude <= MAX_DISTANCE_SQ;
    }
    /// <summary>
    /// Carries the voice and the speak flag into the bundle callback, which skips failed loads,
    /// speak lines the language check rejects, and voices already destroyed (id 0).
    /// </summary>
    sealed class SoundLoadContext
    {
        public SoundInfo info;
        public bool is_speak;
        public void OnBundleLoaded(AudioBundle bundle)
        {
            if (bundle == null) return;
            if (is_speak && !IsCanPlaySpeak(bundle)) return;
            if (info.sound_id == 0) return;
            info.SetSound(bundle);
        }
    }
    public static SoundInfo PlaySound(int player_id, Vector3 pos, int sound_id, bool loop)
    {
        if (!SoundEnable) return null;
        var info = _PlayShound(player_id, SoundType.Scene, pos, sound_id, loop, false);
        return info;
    }
    public static SoundInfo PlaySound(int player_id, Transform t, Vector3 offset, int sound_id, bool loop)
    {
        if (!SoundEnable) return null;
        Vector3 pos = t.position + offset;
        SoundInfo info = _PlayShound(player_id, SoundType.Scene, pos, sound_id, loop, false);
        // Only looping sounds follow the transform; one-shots stay at the position computed here.
        if (loop && info != null)
            info.SetFollow(t, offset);
        return info;
    }
    public static void PlayUISound(int sound_id, bool hide_other_ui=false, bool is_speak=false)
    {
        if (!SoundEnable) return ;
        // Silences the interface voices already in the list; a reused voice regains volume 1 in
        // Play.
        if(hide_other_ui)
        {
            HideUISounds(true);
        }
        SoundInfo info = _PlayShound(0, SoundType.UI, Vector3.zero, sound_id, false, is_speak);
    }
    public static void PlaySpeak(int sound_id)
    {
        PlayUISound(sound_id, true, true);
    }
    /// <summary>
    /// Creates and starts the voice before its clip loads, so it counts toward the limits at once;
    /// interface sounds request the fastest bundle load.
    /// </summary>
    static SoundInfo _PlayShound(int player_id, SoundType type, Vector3 pos, int sound_id, bool loop, bool is_speak)
    {
        if (!_sound_enable) return null;
        if (type == SoundType.Scene && !CheckDistance(pos)) return null;

        SoundLoadContext ctx = new SoundLoadContext();
        ctx.is_speak = is_speak;
        ctx.info = FindSameSound(sound_id);
        if (ctx.info != null)
        {
            ctx.info.Play(player_id, pos, loop);
            return ctx.info;
        }

        // Evicts before adding, so the list stays within MAX_SOUND.
        RemoveOverSound();
        AudioSource audio = Create3DSound("sound " + sound_id);
        audio.mute = _final_sound_mute;
        ctx.info = new SoundInfo(sound_id, type, audio);
        _sound_list.Add(ctx.info);
        ctx.info.Play(player_id, pos, loop);

        bool is_fastest = (type == SoundType.UI);
        LoadAudioBundle(sound_id, is_fastest, ctx.OnBundleLoaded);
        return ctx.info;
    }

    /// <summary>
    /// Speak lines always play for the listed lang_id values; for any other language the bundle's
    /// path must contain "-l".
    /// </summary>
    private static bool IsCanPlaySpeak(AudioBundle bundle)
    {
        string lang_id = BuilderConfig.lang_id;
        if (lang_id == "cn" || lang_id=="cn2" || lang_id=="cn1" || lang_id == "cn3" || lang_id=="tw") return true;
        string res_name = bundle.GetRelPathname();
        if (res_name.Contains("-l")) return true;
        return false;
    }

    public static void StopSound(int player_id, int sound_id)
    {
        foreach (SoundInfo info in _sound_list)
        {
            if (info.player_id != player_id || info.sound_id != sound_id) 
                continue;
            info.Stop();
        }
    }

    public static void StopSpeak()
    {
        HideUISounds(true);
    }

    /// <summary>
    /// Sets interface voice volume to 0 when realy_hide is true and to 0.2 otherwise; the voices
    /// keep playing.
    /// </summary>
    public static void HideUISounds(bool realy_hide)
    {
        float volume = realy_hide ? 0 : 0.2f;
        SetUISondVolume(volume);
    }

    public static void SetUISondVolume(float volume)
    {
        foreach (SoundInfo info in _sound_list)
        {
            if (info.type != SoundType.UI) 
                continue;
            info.volume = volume;
        }
    }
}
