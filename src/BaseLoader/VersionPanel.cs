/*
 * Draws an outlined text overlay in the bottom-left corner showing FPS and memory figures, and
 * turns off App and BaseApp version drawing. OnInit builds the Text component at runtime without a
 * prefab. Every update rewrites the text and positions it above BaseApp.VersionBottomSpace.
 */
using System;
using mygui2;
using UnityEngine;
using UnityEngine.UI;

namespace BaseLoader
{
	public class VersionPanel : MyPanel2
	{
		private Text _text;
		private RectTransform _rt;

		public VersionPanel()
			: base (null, false, 3000)
		{
			_show_mode = ShowMode.TopLayer | ShowMode.CantClose;
			_depth = 2550;
			_hide_when_leave_scene = false;
		}

		protected override void OnInit()
		{
			App.DrawVersionEnabled = false;
			BaseApp.DrawVersionEnabled = false;

			_rt = this.cachedRectTransform;
			_rt.anchorMin = _rt.anchorMax = Vector2.zero;
			_rt.pivot = Vector2.zero;

			_text = this.gameObject.AddComponent<Text>();
			_text.font = UIResPool.instance.FontFromId(_text, null);
			_text.fontSize = 18;
			_text.state.useContentSize = UseContentSize.Both;

			var outline = this.gameObject.AddComponent<Outline>();

		}

		private static string _fps_prefix = null;
		
		protected override void OnUpdate()
		{
			UpdateUI();

		}

		private void UpdateUI()
		{
			// This is the number of bytes per megabyte, so integer division shows every figure in
			// whole MB.
			int _1M = 1048576;

			if (BuilderConfig.is_shenhe == 1) {
				_text.text = "";
			} else {
				_text.text = string.Format("fps:{0}, mem:{1},{2}/{3}", BaseApp.fps.Fps,
					       System.GC.GetTotalMemory(false)/_1M,
					       Profiler.GetTotalAllocatedMemory()/_1M,
					       Profiler.GetTotalReservedMemory()/_1M
				);
			}

			// The overlay sits 4 px from the corner and is raised by VersionBottomSpace every
			// frame, so it follows changes to that value.
			_rt.anchoredPosition = new Vector2(4, 4 + BaseApp.VersionBottomSpace);

		}
	}

}
