/*
 * Wraps one AudioSource on its own GameObject as a voice that SoundManager reuses and tracks by
 * sound id, owning player, and start and end times. Play may run before the clip arrives: it
 * records the request, and SetSound later attaches the first loaded bundle and replays the
 * recorded state through CheckPlay. Stop resets the bookkeeping. Destroy also zeroes the id, so a
 * bundle that finishes loading later is ignored, and it removes the GameObject.
 */
using UnityEngine;
using resource;

public class SoundInfo
{
    int _sound_id;
    SoundType _type;
    GameObject _go;
    AudioSource _audio;
    AudioBundle _bundle;
    FollowTargetBehaviour _follow;

    bool _is_playing;
    bool _loop;
    int _player_id;
    float _time_start, _time_end;

    public int sound_id { get { return _sound_id; } }
    public SoundType type { get { return _type; } }
    public int player_id { get { return _player_id; } }
    public float volume { get { return _audio.volume; } set { _audio.volume = value; } }
    public bool mute { set { _audio.mute = value; } }
    public bool is_playing { get { return _is_playing; } }
    public float time_start { get { return _time_start; } }
    public float time_end { get { return _time_end; } }

    internal SoundInfo(int sound_id, SoundType type, AudioSource audio)
    {
        _sound_id = sound_id;
        _type = type;
        _go = audio.gameObject;
        _audio = audio;
        _is_playing = false;
        _time_start = _time_end = 0;
    }
    /// <summary>
    /// Adds FollowTargetBehaviour only once and later calls just retarget it; StopFollow clears the
    /// target but keeps the component.
    /// </summary>
    public void SetFollow(Transform target, Vector3 offset)
    {
        if(_follow== null)
            _follow = _go.AddComponent<FollowTargetBehaviour>();
        _follow.target = target;
        _follow.offset = offset;
    }
    public void StopFollow()
    {
        if (_follow != null)
        {
            _follow.target = null;
        }
    }
    public void SetPos(Vector3 pos)
    {
        if (_go != null) _go.transform.position = pos;
    }
    internal void SetSound(AudioBundle bundle)
    {
        if (_bundle == null)
        {
            _bundle = bundle;
            _audio.clip = bundle.Clip;
            CheckPlay();
        }
    }
    void CheckPlay()
    {
        if (_bundle != null)
        {
            if (_is_playing)
            {
                if (_loop)
                {
                    _audio.loop = true;
                    _audio.Play();
                    // A looping voice gets an end time 360000 seconds after its start, so end-time
                    // comparisons treat it as outlasting any one-shot.
                    _time_end = _time_start + 360000;
                }
                else
                {
                    float len = _audio.clip.length;
                    float now = Time.time;
                    float time = _time_start + len / 2;
                    if (now < time)
                    {
                        _audio.loop = false;
                        _audio.Play();
                        // A one-shot ends one clip length after now; for example, a 2 s clip
                        // started at time 50 gets time_end 52.
                        _time_end = now + len;
                    }
                    else
                    {
                        _audio.Stop();
                        _time_end = 0;
                    }
                }
            }
            else
            {
                _audio.Stop();
                _time_end = 0;
            }
        }
    }
    public void Stop()
    {
        if (!_is_playing) return;
        _audio.Stop();
        _is_playing = false;
        _player_id = 0;
        _time_start = _time_end = 0;
        StopFollow();
    }
    public void Play(int player_id, Vector3 pos, bool loop)
    {
        Stop();
        _go.transform.position = pos;
        _audio.volume = 1f;
        _is_playing = true;
        _loop = loop;
        _player_id = player_id;
        _time_start = Time.time;
        // Until a clip is attached, the end time is ten seconds after the start; CheckPlay
        // replaces it once a bundle is set.
        _time_end = _time_start + 10;
        CheckPlay();
    }		
    public void Destroy()
    {
        Stop();
        _sound_id = 0;
        _bundle = null;
        GameObject.Destroy(_go);
    }
}
