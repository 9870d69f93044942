/*
 * Shows a configurable modal message box with an optional title, input field, check toggle, cancel
 * and close buttons, and up to three buttons. Callers set the public fields before showing. OnInit
 * lays out the UI from those fields and clears the result fields. Clicks then fill the result
 * fields for the caller to read after the panel closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using mygui2;
using DATE = System.DateTime;
using loading;

public class BaseMessagePanel : MyPanel2
{
	public string title;
	public string content;
	public bool has_input = false;
	public bool has_check = false;
	public string btn_cancel = null;
	public string btn1 = null;
	public string btn2 = null;
	public string btn3 = null;
	public bool has_close = false;
	public Action func1 = null;
	public Action func2 = null;
	public Action func3 = null;
	public TextAnchor content_align = TextAnchor.MiddleCenter;
	public bool auto_close = true;

	public int result_btn_idx = 0;
	public string result_input_text = null;
	public bool result_is_checked = false;

	public BaseMessagePanel()
		: base("base_message_panel", false, 3000)
	{
		_background_mode = BackgroundMode.SolidColor;
		_show_mode = ShowMode.Modal;
		_depth = 5000;
		_show_effect = ShowEffect.GirlTipPanel;
	}

	protected override void OnInit()
	{
		InitUI();
		result_btn_idx = 0;
		result_input_text = null;
		result_is_checked = false;
	}

	protected override void OnTerm()
	{
		// Closing without any button press counts as a cancel, so result_btn_idx ends as -1 rather
		// than 0.
		if (result_btn_idx == 0)
			result_btn_idx = -1;
	}

	private void  InitUI()
	{
		if (!string.IsNullOrEmpty(title)) {
			SetText("title", title);
		} else {
			SetActive("title", false);
			SetActive("line1", false);
		}

		Text intro = this.FindChild<Text>("intro");
		intro.text = content;
		intro.alignment = content_align;

		if (has_input) {
			SetText("text_input", "");
		} else {
			SetActive("text_input", false);
		}

		SetActive("btn_check", has_check);

		GameObject btnlist = FindChild("btn_list");

		btnlist.SetTextAndActive("btn_cancel", btn_cancel);

		btnlist.SetTextAndActive("btn1", btn1);
		btnlist.SetTextAndActive("btn2", btn2);
		btnlist.SetTextAndActive("btn3", btn3);
		SetActive("btn_close", has_close);
	}

	public override bool OnPressBack()
	{
		// Without a close button, the base back handling never runs.
		if (!has_close)
			return true;

		return base.OnPressBack ();
	}

	protected override bool ProcessDefaultClick(string id)
	{
		return false;
	}

	protected override void OnClick(string id)
	{
		switch (id) {
		case "btn1":
			result_btn_idx = 1;
			// Callbacks run before the input text and toggle state are stored, so they cannot read
			// these from the result fields yet.
			if (func1 != null)
				func1();
			break;
		case "btn2":
			result_btn_idx = 2;
			if (func2 != null)
				func2();
			break;
		case "btn3":
			result_btn_idx = 3;
			if (func3 != null)
				func3();
			break;
		case "btn_close":
		case "btn_cancel":
			result_btn_idx = -1;
			break;
		}

		if (result_btn_idx != 0) {
			// A positive result reads the input and toggle, and closes the panel only if
			// auto_close is set. Close and cancel (-1) always close the panel without reading
			// them.
			if (result_btn_idx > 0) {
				if (has_input) {
					result_input_text = GetText("text_input");
				}

				if (has_check) {
					result_is_checked = FindChild<Toggle>("btn_check").isOn;
				}

				if (auto_close) {
					PlayHide();
				}
			} else {
				PlayHide();
			}
				
		}
	}

}
