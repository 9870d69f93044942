/*
 * Shows two scrolling banner strips, one for ordinary notices and one for event notices, each fed
 * by its own queue. AddBroadCast enqueues the text and starts a single "ShowBroadCast" task if
 * none is running. That task picks the event queue first and runs the matching effect coroutine.
 * Each effect fades its strip in, then slides every queued message in from the right, holds it and
 * slides it out to the left. It then fades the strip out and, if either queue has entries, picks
 * again as at the start, so the two strips never play at the same time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using mygui2;

public class BroadCastPanel : MyPanel2
{
    /// <summary>
    /// Any messagetype other than NOMAR_NOTICE, not only ACTIVE_NOTICE, lands in the event queue.
    /// </summary>
    public const int NOMAR_NOTICE = 1;
    public const int ACTIVE_NOTICE = 3;
	Queue<string> m_normalList=new Queue<string>();
	Queue<string> m_ActiveList=new Queue<string>();
	GameObject m_normalback;
    GameObject m_normalTextGo;
    Text m_normalText;
    GameObject m_Activeback;
    GameObject m_ActiveTextGo;
    Text m_ActiveText;

    CanvasRenderer nomalPicRender;
    RectTransform normalTextRect;
    CanvasRenderer ActivePicRender;
    RectTransform ActiveTextRect;

    /// <summary>
    /// Far off-screen start, so a new string can be laid out and measured without being seen.
    /// </summary>
    Vector2 show_start = new Vector2(10000, 0);
    /// <summary>
    /// Where the OnLeave handlers park the text when a task is stopped.
    /// </summary>
    Vector2 hide_stop = new Vector2(-600, 0);
    Vector2 show_stop = new Vector2(0, 0);

    public BroadCastPanel()
        : base("notice_broadcast", false, 5010)
    {
        // The panel stays up across scene changes, so queued notices keep playing.
        this._hide_when_leave_scene = false;
        this._show_mode = ShowMode.SolidAndHideOthers;
    }
    protected override void OnInit()
    {
        m_normalback = FindChild("nomralback");
        m_normalTextGo = FindChild("nomralback/info");
        m_normalText = m_normalTextGo.GetComponent<Text>();
        m_Activeback=FindChild("activeback");
        m_ActiveTextGo = FindChild("activeback/info");
        m_ActiveText = m_ActiveTextGo.GetComponent<Text>();

        nomalPicRender = m_normalback.GetComponent<CanvasRenderer>();
        normalTextRect = m_normalTextGo.transform as RectTransform;
        ActivePicRender = m_Activeback.GetComponent<CanvasRenderer>();
        ActiveTextRect = m_ActiveTextGo.transform as RectTransform;
    }

    protected override void OnShow()
    {
        // Both strips start invisible and empty each time the panel is shown; the effects fade
        // them in only when there is something to play.
        m_normalback.GetComponent<CanvasRenderer>().SetAlpha(0);
        m_Activeback.GetComponent<CanvasRenderer>().SetAlpha(0);
        m_normalText.text="";
        m_ActiveText.text="";
    }
    public void AddBroadCast(string tip,int messagetype=NOMAR_NOTICE)
    {
        if(messagetype==NOMAR_NOTICE)
        {
            m_normalList.Enqueue(tip);
        }
        else
        {
            m_ActiveList.Enqueue(tip);
        }
        // Only one playback task ever runs; tips added meanwhile are picked up because the effect
        // loops re-check their queues after every message.
        if (!IsTaskRuning("ShowBroadCast"))
        {
            StartTask("ShowBroadCast", showBroadcast());
        }

    }
    IEnumerator showBroadcast() 
    {
        // The event queue is checked first, so event notices win when both queues have entries.
        int messagetype = 0;
        if (m_ActiveList.Count > 0)
        {
            messagetype = ACTIVE_NOTICE;
        }
        else if (m_normalList.Count > 0)
        {
            messagetype = NOMAR_NOTICE;
        }
        else
        {
            yield return null;
        }
        if (messagetype == NOMAR_NOTICE)
        {
            yield return Task.Call(normalEffect());
        }
        else
        {
            yield return Task.Call(ActiveEffect());
        }
    }
    public IEnumerator normalEffect()
    {
        Action OnLeave = () =>
        {
            normalTextRect.anchoredPosition = hide_stop;
            m_normalText.text = "";
            nomalPicRender.SetAlpha(0);
        };
        // If the task is stopped mid-play, this resets the strip to hidden, empty and parked
        // instead of leaving it half-animated.
        Task.SetLeave(OnLeave);
        
        yield return Task.Call(TweenUtils.ChangeAlpha(nomalPicRender, 0, 1, 0.5f, true));
        while (true)
        {
            if (m_normalList.Count == 0)
            {
                break;
            }
            string tip=m_normalList.Dequeue();
            m_normalText.text = tip;
            normalTextRect.anchoredPosition = show_start;
            // Waits one frame so the Text layout updates its rect width for the new string before
            // the width is read.
            yield return null;
            float width = m_normalText.gameObject.GetComponent<RectTransform>().rect.width;

            // Starts with the text's left edge at x=400 and exits with its right edge at x=-400;
            // e.g. width 300 starts at 550 and leaves at -550.
            normalTextRect.anchoredPosition = new Vector2(400 + width / 2, 0);
            yield return Task.Call(TweenUtils.MovePos(normalTextRect, show_stop, 2, true));
            // Hold at the centre between slide-in and slide-out; event messages hold five times as
            // long (10000).
            yield return 2000;
            yield return Task.Call(TweenUtils.MovePos(normalTextRect, new Vector2(-400 - width / 2, 0), 0.8f, true));
            
            // Checked after each ordinary message, so a waiting event notice interrupts the
            // ordinary run and is shown next.
            if (m_ActiveList.Count > 0)
            {
                break;
            }

        }
        yield return Task.Call(TweenUtils.ChangeAlpha(nomalPicRender, 1, 0, 0.5f, true));
        m_normalText.text = "";
        // Hands over to the event strip, or plays again for ordinary messages added during the
        // fade-out; leftover ordinary messages are resumed later by ActiveEffect.
        if (m_ActiveList.Count>0 || m_normalList.Count>0)
        {
            yield return Task.Call(showBroadcast());    
        }
        
    }
    public IEnumerator ActiveEffect()
    {


        Action OnLeave = () =>
        {
            ActivePicRender.SetAlpha(0);
            m_ActiveText.text = "";
            ActiveTextRect.anchoredPosition = hide_stop;
        };
        Task.SetLeave(OnLeave);
        // Uses this class's ChangeAlpha, which always drives ActivePicRender.
        yield return Task.Call(ChangeAlpha(0, 1, 0.5f, true));
        while (true)
        {
            if (m_ActiveList.Count == 0)
            {
                break;
            }
            string tip = m_ActiveList.Dequeue();
            m_ActiveText.text = tip;
            ActiveTextRect.anchoredPosition = show_start;
            yield return null;
            float width = m_ActiveText.gameObject.GetComponent<RectTransform>().rect.width;

            ActiveTextRect.anchoredPosition = new Vector2(400 + width / 2, 0);
            yield return Task.Call(TweenUtils.MovePos(ActiveTextRect, show_stop, 2, true));
            // Unlike the ordinary loop, this one never breaks for ordinary messages, so every
            // queued event notice plays before handing back.
            yield return 10000;
            yield return Task.Call(TweenUtils.MovePos(ActiveTextRect, new Vector2(-400 - width / 2, 0), 0.8f, true));
        }
        yield return Task.Call(ChangeAlpha(1, 0, 0.5f, true));
        m_ActiveText.text = "";
        // Event notices added during the fade-out still come first.
        if(m_ActiveList.Count>0 || m_normalList.Count>0)
        {
            yield return Task.Call(showBroadcast());    
        }
        
    }
	/// <summary>
	/// Fades ActivePicRender from alpha1 to alpha2 over duration using TweenUtils timing;
	/// Mathf.Lerp clamps the rate, so the final frame sets exactly alpha2.
	/// </summary>
	public IEnumerator ChangeAlpha(float alpha1, float alpha2, float duration, bool use_real_time)
    {
        float start_time = TweenUtils.GetTimeNow(use_real_time);
        while (true)
        {
            float rate = TweenUtils.GetRate(start_time, use_real_time, duration);
            float a = Mathf.Lerp(alpha1, alpha2, rate);
            ActivePicRender.SetAlpha(a);

            if (rate >= 1)
            {
                break;
            }

            yield return null;
        }
    }

}
