/*
 * Renders the loading view: background image, logo, an optional title box, error text, two tip
 * lines and a progress bar with a moving effect. The string setters redraw only when the value
 * changes and only while the panel is visible. OnShow redraws everything, so values set while
 * hidden appear at the next show. The progress source is polled every update to move the bar and
 * add the formatted loaded/total count to tip1.
 */
using System;
using mygui2;
using UnityEngine;
using UnityEngine.UI;
using resource;

namespace loading
{
	class BigLoadingPanel : MyPanel2
	{
		private RawImage _bg_img;

		private GameObject _go_prog_box;
		private ClipSlider _cs_prog_bar;
		private RectTransform _t_eft;

		private Text _txt_error;
		private GameObject _txt_title_box;
		private Text _txt_tip1;
		private Text _txt_tip2;

		private IProgress _prog_info;
		private ProgressFormater _prog_fmt;

		private string _error;
		private string _title;
		private string _tip1;
		private string _tip2;

		public BigLoadingPanel()
			: base ("panels/big_loading", true, 7000)
		{
			_hide_when_leave_scene = false;
			_hide_flag = HideFlag.Other;
		}

		/// <summary>
		/// Unlike the other setters, this one applies at once, and it needs OnInit to have set
		/// _bg_img first.
		/// </summary>
		public string BackImageId { set { this._bg_img.SetRawImage(value); } }
		public string Error { set { if (this._error != value) { this._error = value; UpdateUI(); } } }
		public string Title { set { if (this._title != value) { this._title = value; UpdateUI(); } } }
		public string Tip1 { set { if (this._tip1 != value) { this._tip1 = value; UpdateUI(); } } }
		public string Tip2 { set { if (this._tip2 != value) { this._tip2 = value; UpdateUI(); } } }
		public IProgress Progress { set { _prog_info = value; } }
		public ProgressFormater ProgressFormater { set { _prog_fmt = value; } }

		protected override void OnInit()
		{
			this._bg_img = gameObject.GetComponent<RawImage>();

			_go_prog_box = FindChild("prog_bar");
			_cs_prog_bar = _go_prog_box.FindChild<ClipSlider>("bar");
			_t_eft = _go_prog_box.FindChild<RectTransform>("eft_mask/eft");

			_txt_error = this.FindChild<Text>("error");
			_txt_title_box = FindChild("title_box");
			_txt_tip1 = this.FindChild<Text>("tip1");
			_txt_tip2 = this.FindChild<Text>("tip2");

			AddLogo();
		}

		private void AddLogo()
		{
			RawImage logo = this.gameObject.FindChild<RawImage>("logo", false, false);
			if (logo != null) {
				logo.texture = Resources.Load("images/loading/logo", typeof(Texture2D)) as Texture2D;
			}

		}
		protected override void OnShow()
		{
			UpdateUI();
			UpdateProg();
		}

		protected override void OnUpdate()
		{
			UpdateProg();
		}

		private void UpdateUI()
		{
			if (!Visible)
				return;

			_txt_error.text = _error;

			if (string.IsNullOrEmpty(_title)) {
				_txt_title_box.SetActive(false);
			} else {
				_txt_title_box.SetActive(true);
				_txt_title_box.SetText("title", _title);
			}
            
			_txt_tip1.text = GetTip1();
			_txt_tip2.text = _tip2;
		}
        
		private void UpdateProg()
		{
			if (_prog_info == null) {
				_go_prog_box.SetActive(false);
			} else {
				_go_prog_box.SetActive(true);

				var rate = _prog_info.GetRate();
				_cs_prog_bar.Value = rate;

				// Tip1 is rewritten on every update here, so the loaded/total suffix stays
				// current.
				_txt_tip1.text = GetTip1();

				//eft pos
				RectTransform rt = _t_eft.parent as RectTransform;
				float w = rt.rect.width;

				float h = 1;
				// The effect sits at the bar's fill point. For example, with rate 0.25 and a
				// parent 400 wide, x is 100.
				_t_eft.anchoredPosition = new Vector2(w * rate, h);
			}
		}

		private string GetTip1()
		{
			var tip = _tip1;
			if (_prog_fmt != null && _prog_info != null) {
				// Example: a tip1 of "Loading" with a formatter returning "3/10" gives "Loading
				// 3/10". Without a formatter or a progress source, the tip is shown as is.
				tip += " " + _prog_fmt(_prog_info.GetLoaded(), _prog_info.GetTotal());
			}
			return tip;
		}

		public override bool OnPressBack()
		{
			// Returns false here, while the alert panels above return true.
			return false;
		}

		protected override void OnClick(string id)
		{
			
		}
	}
}
