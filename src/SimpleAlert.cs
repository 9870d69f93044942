/*
 * Shows a modal alert with a description and up to three buttons, each with its own text and
 * optional callback. Callers fill the public fields, or use a static Show overload, before
 * showing. OnInit copies those fields to the UI. A click records the button number in Result,
 * hides the alert unless AutoHide is off, and then runs the matching callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DATE = System.DateTime;
using mygui2;
using loading;

public class SimpleAlert : MyPanel2
{
	public bool HideWhenLeaveScene { set { _hide_when_leave_scene = value; } }

	public int Result; // 0: none, or pressed btn number

	public string txt_desc;
	public string txt1, txt2, txt3;
	public Action fn1, fn2, fn3;

	// hide the alert when a button is pressed, default true
	public bool AutoHide = true;

	public SimpleAlert()
		: base("panels/simple_alert", true, 3000)
	{
		_depth = 8000;
		_show_mode = ShowMode.Modal;
	}

	protected override void OnInit()
	{
		Result = 0;

		SetText("desc", txt_desc);

		SetTextAndActive("btn1", txt1);
		SetTextAndActive("btn2", txt2);
		SetTextAndActive("btn3", txt3);
	}

	protected override void OnClick(string id)
	{
		if (id.StartsWith("btn")) {

			// Ids are btn followed by digits, so btn2 sets Result to 2.
			int btn_index = int.Parse(id.Substring(3));

			Result = btn_index;

			// Hide is called before the callback runs.
			if (AutoHide)
				Hide();

			if (btn_index == 1 && fn1 != null)
				fn1();

			if (btn_index == 2 && fn2 != null)
				fn2();

			if (btn_index == 3 && fn3 != null)
				fn3();
		}
	}

	public void SetDesc(string desc)
	{
		txt_desc = desc;

		// While the alert is not visible, only the field is stored and OnInit copies it to the UI.
		if (Visible)
			SetText("desc", txt_desc);
	}

	public static SimpleAlert Show(string desc)
	{
		var alert = new SimpleAlert();
		alert.txt_desc = desc;
		alert.Show();
		return alert;
	}

	public static SimpleAlert Show(string desc, string txt1, Action fn1)
	{
		var alert = new SimpleAlert();
		alert.txt_desc = desc;
		alert.txt1 = txt1;
		alert.fn1 = fn1;
		alert.Show();
		return alert;
	}

	public static SimpleAlert Show(string desc, string txt1, string txt2)
	{
		var alert = new SimpleAlert();
		alert.txt_desc = desc;
		alert.txt1 = txt1;
		alert.txt2 = txt2;
		alert.Show();
		return alert;
	}
}
