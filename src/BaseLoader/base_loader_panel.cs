/*
 * Three modal panels at depth 8000 that stay up across scene changes and fade in by alpha. All of
 * them ignore the back key. The item panel also keeps its enter button disabled until both toggles
 * are on, rechecking on every change, and refreshes its canvases shortly after showing.
 */
using mygui2;
using UnityEngine;
using UnityEngine.UI;

namespace BaseLoader
{
	public class BanShuNotice : MyPanel2
	{
		public BanShuNotice()
			: base ("banshu_panel", false, 3000)
		{
			_show_mode = ShowMode.Modal;
			_depth = 8000;
			_hide_when_leave_scene = false;
			_show_effect = ShowEffect.Alpha;
		}

		/// <summary>
		/// Always returns true, so the base back-press handling never runs for this panel.
		/// </summary>
		public override bool OnPressBack ()
		{
			return true;
		}
	}

	public class BanShuNoticeJaltelin : MyPanel2
	{
		public BanShuNoticeJaltelin()
			: base ("banshu_panel_jaltelin", false, 3000)
		{
			_show_mode = ShowMode.Modal;
			_depth = 8000;
			_hide_when_leave_scene = false;
			_show_effect = ShowEffect.Alpha;
		}
		
		public override bool OnPressBack ()
		{
			return true;
		}
	}

	public class KoreanItemPanel : MyPanel2
	{
		public KoreanItemPanel()
			: base("item_panel", false, 3000)
		{
			_show_mode = ShowMode.Modal;
			_depth = 8000;
			_hide_when_leave_scene = false;
			_show_effect = ShowEffect.Alpha;
		}

		public override bool OnPressBack()
		{
			return true;
		}

		protected override void OnShow()
		{
			UpdateButtonState();
			// UpdateCanvas runs later through Task.DelayCall with a delay of 100, not during
			// OnShow itself.
			Task.DelayCall(null, 100, UpdateCanvas);

		}

		private void UpdateCanvas()
		{
			// The panel may be gone by the time the delayed call fires.
			if (gameObject == null)
				return;

			Canvas[] canvass = gameObject.GetComponentsInChildren<Canvas>();
			foreach (Canvas canvas in canvass)
			{
				// Turning each child canvas off and on again makes it rebuild.
				canvas.gameObject.SetActive(false);
				canvas.gameObject.SetActive(true);
			}
		}

		protected override void OnChange(string id)
		{
			UpdateButtonState();
		}

		protected override void OnClick(string id)
		{
			if (id == "btn_enter")
			{
				PlayHide();
			}
		}

		private void UpdateButtonState()
		{
			bool tgl1 = FindChild<Toggle>("tgl_1", false, true).isOn;
			bool tgl2 = FindChild<Toggle>("tgl_2", false, true).isOn;
			Button btn = FindChild<Button>("btn_enter", false, true);
			// Enter is clickable only when tgl_1 and tgl_2 are both on.
			btn.interactable = tgl1 && tgl2;
		}

	}
}
