/*
 * Timing of one effect: it is visible from when it is enabled for play_duration seconds, then for
 * hide_duration more while it fades. A duration of 0 or less plays until StartHiding.
 */
using UnityEngine;

public class SimpleEffectConfig : MonoBehaviour
{
    public float play_duration;
    public float hide_duration;

    private float _time_hide;
    private float _time_end;

    void OnEnable()
    {
        _time_hide = play_duration > 0 ? Time.time + play_duration : float.MaxValue;
        _time_end = play_duration > 0 ? _time_hide + hide_duration : float.MaxValue;
    }

    public float TotalDuration
    {
        get { return play_duration > 0 ? play_duration + hide_duration : float.MaxValue; }
    }

    public bool IsVisible
    {
        get { return Time.time < _time_end; }
    }

    /// <summary>
    /// Ends the play now; the effect stays visible only while it fades.
    /// </summary>
    public void StartHiding()
    {
        if (Time.time < _time_hide)
        {
            _time_hide = Time.time;
            _time_end = _time_hide + hide_duration;
        }
    }
}
