/*
 * Shows short pop-up tips in a vertical list of at most three items. AddTip queues tips. OnUpdate
 * runs only while no enter or gone animation is playing; each pass it turns one queued tip into a
 * list item and plays an enter animation that pushes older items up and drops any beyond three.
 * When the queue is empty, the oldest item fades and rises away once it has been shown for longer
 * than three seconds. Each list item carries its tipMessage, which holds the show time and a flag
 * marking items already leaving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using mygui2;

public class NoticeView : MyPanel2
{
    const int MAX_ITEM_NUM = 3;
    const float START_POS_Y = 120f;
    const float MOVE_DURATION = 0.5f;
    const float ITEM_DISPPEAR_TIME = 3f;
    const float ENTER_OFFSET = 60f;
    const float ITEM_GONE_TIME = 0.3f;
    /// <summary>
    /// Once three tips are waiting, AddTip drops the oldest unless it is mustShow; the new tip is
    /// enqueued either way, so a mustShow head lets the queue grow past three.
    /// </summary>
    const int MAX_QUEUE_NUM = 3;
	public List TextList;
	Queue<tipMessage> m_displayQue;
	private class tipMessage
	{
		public string tipstring="";
        public bool mustShow=false;
        /// <summary>
        /// Set when the tip becomes a list item, then compared against Time.unscaledTime to decide
        /// when it expires.
        /// </summary>
        public float ShowTime=0;
        public bool ShowFlag = true;
		public tipMessage()
		{
		}
	}
    bool m_useRealTime = true;
    float m_starttime = 0f;
    public NoticeView()
        : base("notice_alert", false, 5010)
    {
        this._hide_when_leave_scene = false;
        this._show_mode = ShowMode.SolidAndHideOthers;
    }
    protected override void OnInit()
    {
		TextList = FindChild<List>("text_list");
        m_displayQue = new Queue<tipMessage>();
    }
    protected override void OnUpdate()
    {
        // Unscaled time, so tips still expire while the game's time scale is changed or paused.
        float now = Time.unscaledTime;
        // Animations run one at a time: nothing is added or removed while one is playing.
        if (IsTaskRuning("playEnterAction") || IsTaskRuning("playGoneAction"))
            return;
        if(m_displayQue.Count>0)
        {
            solveQueue();
        }
        else
        {
            if (TextList.ItemCount > 0)
            {
                GameObject go = TextList.GetItem(0);
                tipMessage tip = mygui_ext.GetData(go) as tipMessage;
                // ShowFlag is cleared as the gone animation starts, so an item already on its way
                // out is not expired again.
                if (tip.ShowFlag)
                {
                    // E.g. a tip shown at 10.0 starts leaving on the first update after 13.0.
                    if (now - tip.ShowTime > ITEM_DISPPEAR_TIME)
                    {
                        StartTask("playGoneAction", playGoneEffect());
                    }
                }
            }
        }
    }
    public void AddTip( string tips, bool mustshow = false)
    {
        if (m_displayQue.Count == 0 && !IsTaskRuning("playEnterAction") && !IsTaskRuning("playGoneAction"))
        {
            m_starttime = TweenUtils.GetTimeNow(m_useRealTime);
        }
        if (m_displayQue.Count>=MAX_QUEUE_NUM)
        {
            var tip = m_displayQue.Peek();
            if (!tip.mustShow)
            {
                m_displayQue.Dequeue();
            }
        }
        tipMessage tipMsg=new tipMessage();
		tipMsg.tipstring=tips;
        tipMsg.mustShow = mustshow;
        tipMsg.ShowFlag = true;
		m_displayQue.Enqueue(tipMsg);
    }

    void solveQueue()
    {
        var tipMsg = m_displayQue.Dequeue();
        tipMsg.ShowTime = TweenUtils.GetTimeNow(m_useRealTime);
        GameObject go=TextList.AddItem();
		Text text=go.FindChild<Text>("Text");
		text.SetText(tipMsg.tipstring);
		go.SetData(tipMsg);
        StartTask("playEnterAction", playEnterEffect());
    }

    IEnumerator playEnterEffect()
    {
        yield return Task.Call(playMoveAction());
        
        // After the move, a fourth item means the oldest (index 0) goes; playMoveAction has
        // already faded it to zero.
        if (TextList.ItemCount > MAX_ITEM_NUM)
        {
            GameObject go=TextList.GetItem(0);
			TextList.RemoveItem(go);
			UnityEngine.Object.Destroy(go);
        }
        yield return null;
    }

    IEnumerator playGoneEffect()
    {
        GameObject go = TextList.GetItem(0);
        tipMessage tip = mygui_ext.GetData(go) as tipMessage;
        tip.ShowFlag = false;
        if (go == null)
        {
            yield return null;
        }
       
        var cg = go.GetOrCreateComponent<CanvasGroup>();
        var rect = go.transform as RectTransform;
        // Fades out over ITEM_GONE_TIME while rising ENTER_OFFSET above its current height.
        float height = rect.anchoredPosition.y;
        float start_time = TweenUtils.GetTimeNow(m_useRealTime);
        while (true)
        {
            float rate = TweenUtils.GetRate(start_time, m_useRealTime, ITEM_GONE_TIME);
            float alpha = Mathf.Lerp(0, 1f, rate);
            cg.alpha = 1f-alpha;
            float height_offset = Mathf.Lerp(0, ENTER_OFFSET, rate);
            rect.anchoredPosition = new Vector2(0f, height + height_offset);

            if (rate >= 1)
            {
                break;
            }

            yield return null;
        }
        TextList.RemoveItem(go);
        UnityEngine.Object.Destroy(go);
        yield return null;
        m_starttime = TweenUtils.GetTimeNow(m_useRealTime);
    }


    IEnumerator playMoveAction()
    {
        // The newest item is the last one; count covers only the older items below it.
        GameObject go = TextList.GetItem(TextList.ItemCount-1);
        var cg = go.GetOrCreateComponent<CanvasGroup>();
        var rect = go.transform as RectTransform;
        int count = TextList.ItemCount - 1;
        float start_time = TweenUtils.GetTimeNow(m_useRealTime);

        float[] posY = new float[count];
        for (int i = 0; i < count; i++)
        {
            var item_rect = TextList.GetItem(i).transform as RectTransform;
            posY[i] = item_rect.anchoredPosition.y;
        }

        while (true)
        {
            float rate = TweenUtils.GetRate(start_time, m_useRealTime, MOVE_DURATION);
            float alpha = Mathf.Lerp(0, 1f, rate);
            cg.alpha = alpha;
            float height_offset = Mathf.Lerp(0, ENTER_OFFSET, rate);
            // The new item rises from y=60 to y=120 while fading in.
            rect.anchoredPosition = new Vector2(0f, ENTER_OFFSET + height_offset);
			for(int i=0;i<count;i++)
			{
                // Older items shift up by the new item's height; e.g. height 40 moves an item at
                // 120 to 160.
                float offset = Mathf.Lerp(0, rect.rect.height, rate);
				var item_rect=TextList.GetItem(i).transform as RectTransform;
				float newHeight=posY[i]+offset;
				item_rect.anchoredPosition = new Vector2(0f,newHeight);
			}

            // When three older items are present, the oldest fades out in step with the new one
            // fading in, ready for removal.
            if (count == MAX_ITEM_NUM)
            {
                CanvasGroup first_cg = TextList.GetItem(0).GetOrCreateComponent<CanvasGroup>();
                first_cg.alpha = 1-alpha;
            }

            if (rate >= 1)
            {
                break;
            }

            yield return null;
        }
    }

}
