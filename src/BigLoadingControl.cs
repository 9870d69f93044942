/*
 * Drives the big loading panel. It shows and hides the panel and forwards title, error, progress,
 * background, random tip and health-tip text to it. Each setter does nothing until the panel
 * exists, so values set before the first ShowBigLoading are dropped. Hiding also clears the
 * progress source.
 */
using System;
using UnityEngine;
using mygui2;
using loading;
using resource;
using System.Collections.Generic;
using System.Reflection;

public class BigLoadingControl : Control
{
	private BigLoadingPanel _panel = null;

	private string _last_error = null;

	public bool Visible { get { return _panel != null && _panel.Visible; } }


	public void ShowBigLoading(string title)
	{
		Log.LogGameState("ShowBigLoading, title:{0}", title);
		this.ShowPanel<BigLoadingPanel>(ref _panel);
		SetLoadingTitle(title);
	}
	
	public void HideBigLoading()
	{
		Log.LogGameState("HideBigLoading");
		this.HidePanels(_panel);
		SetProgress(null, null);
	}
	
	public void SetLoadingTitle(string title)
	{
		Log.LogGameState("SetLoadingTitle, title:{0}", title);
		if (_panel != null) {
			_panel.Tip1 = title;
		}
	}

	public void SetErrorTitle(string error)
	{
		if (BaseApp.hide_error)
			return;

		Log.LogGameState("SetErrorTitle, title:{0}", error);

		//log error only if it differs from the last one
		if (_last_error != error) {
			// _last_error also records empty values, so an error that comes back after a clear is
			// logged again.
			_last_error = error;
			if (!string.IsNullOrEmpty(error)) {
				Log.LogError(error);
			}
		}
		//show
		if (_panel != null) {
			_panel.Error = error;
		}
	}

	public void SetProgress(IProgress prog, ProgressFormater formater)
	{
		if (_panel != null) {
			_panel.Progress = prog;
			_panel.ProgressFormater = formater;

			FixOldVersion(prog);
		}
	}

	private static void FixOldVersion(IProgress prog)
	{
		if (prog != null) {
			// Reflection finds a public scene_bundle property on any IProgress type and speeds up
			// the SceneBundle2 held there. Types without that property are left alone.
			var prop = prog.GetType().GetProperty("scene_bundle", BindingFlags.Instance | BindingFlags.Public);
			if (prop != null) {
				var sb = prop.GetValue(prog, null) as SceneBundle2;
				if (sb != null) {
					sb.Speedup();
				}
			}
		}
	}

	public void SetBackImageId(string res_id)  
	{
		if (BaseApp.IsMajia)
			return;

		// Empty ids and "0" leave the current background unchanged.
		if (_panel != null && !string.IsNullOrEmpty(res_id) && res_id != "0") {
			_panel.BackImageId = res_id;
		}
	}

	private List<string> _tip_ids = null;

	public void ShowRandomSceneTip(bool bShow)
	{
		if (_panel != null) {
			if (bShow) {
				// Tip ids are filtered once and reused on later calls.
				if (_tip_ids == null)
					_tip_ids  = Lang.FilterId("scene_tip");

				if (_tip_ids.Count > 0) {
					// The int overload of Random.Range excludes its upper bound, so idx always
					// stays inside the list.
					int idx = UnityEngine.Random.Range(0, _tip_ids.Count);
					string id = _tip_ids[idx];
					string tip = Lang.GetString(id);

					if (BuilderConfig.lang_id == "cn1")
					{
						_panel.Title = Lang.GetString("bigloading_tip", tip);
					}
					else
					{
						_panel.Title = "Tips: " + tip;
					}
				}
			} else {
				_panel.Title = null;
			}
		}
	}
	
	public void ShowHealthGame(bool bShow)
	{
		Log.LogGameState("ShowHealthGame, bShow:{0}", bShow);

		// Outside the cn and cn1 languages the health tip is always cleared.
		if ((BuilderConfig.lang_id != "cn") && (BuilderConfig.lang_id != "cn1"))
			bShow = false;

		if (_panel != null) {
			if (bShow) {
				_panel.Tip2 = App.GetHealthGameTip();
			} else {
				_panel.Tip2 = null;
			}
		}
	}
}
