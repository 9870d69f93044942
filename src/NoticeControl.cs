/*
 * Passes tips and broadcasts to a notice view and a broadcast panel created by initNoticeView.
 * Before that call, or while either is hidden, messages are dropped.
 */
using mygui2; 
using UnityEngine; 
using UnityEngine.UI;

public class NoticeControl : Control {
    NoticeView m_noticeview;
	BroadCastPanel m_boradpanel;
	private string m_lastTip;

    public override void OnAppInit() {
	}

    public void ShowTip(string msg, bool checkSameTip = false, bool mustshow = false) {
		if (m_noticeview != null && m_noticeview.Visible) {
			// With checkSameTip, a repeat of the last tip is skipped while the view still lists
			// any tip.
			if (checkSameTip && msg == m_lastTip) {
				if (m_noticeview.TextList.ItemCount > 0) 
					return;
			}
			m_noticeview.AddTip(msg, mustshow);
			m_lastTip = msg;
		} 
	}

	public void ShowBroadcast(string msg, int messagetype) {
		if (m_boradpanel != null && m_boradpanel.Visible) {
			m_boradpanel.AddBroadCast (msg, messagetype);
		}
	}
	public void initNoticeView() {
		m_noticeview = new NoticeView ();
		m_noticeview.Show ();
		m_boradpanel = new BroadCastPanel ();
		m_boradpanel.Show ();
	}
}
