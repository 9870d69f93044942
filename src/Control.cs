/*
 * Module base for controllers: the constructor fills a field named model by reflection, and
 * helpers create, show or hide panels that subclasses hold by reference.
 */
using System;
using System.Reflection;

public abstract class Control : ModuleBase {
	public Control() {
		var info = GetType().GetField("model", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
		if (info == null) return;

		// The model is built after this control is already registered, so a Model constructor can
		// fetch this control from ModuleMap.
		var obj = Activator.CreateInstance(info.FieldType);
		info.SetValue(this, obj);
	}

	protected void ShowPanel<T>(ref T panel, bool bShow = true) where T : mygui2.IShow, new() {
		if (bShow) {
			if (panel == null) panel = new T();

			// Tabbed panels have their selected tab and sub-tab names cleared before every show.
			var panel_sel_tab = panel as MPanelSelTab;
			if (panel_sel_tab != null) {
				panel_sel_tab.sel_tab_name = "";
				panel_sel_tab.sel_sub_tab_name = "";
			}

			panel.Show();
		} else {
			if (panel != null) {
				panel.Hide();
			}
		}
	}

	protected void ShowPanelIfHide<T>(ref T panel) where T : mygui2.IShow, new() {
		if (panel != null && panel.IsShow) return;
		ShowPanel(ref panel);
	}

	protected void HidePanels(params mygui2.IShow[] panels) {
		foreach(var p in panels) {
			if (p != null) p.Hide();
		}
	}

	protected void PlayHide(mygui2.MyPanel2 p) {
		if (p != null) p.PlayHide();
	}
}
