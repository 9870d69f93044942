/*
 * Extension helpers that add, replay or remove a named ItemEffect child under an object; an empty
 * resource id always means removal, and removal never creates the child or component it would
 * free.
 */
using UnityEngine;

public static class ItemEffectUtils {
	public static void SetItemEffect(this GameObject go, string eft_name, string eft_res_id, bool is_add) {
		if (string.IsNullOrEmpty(eft_res_id)) is_add = false;
		var o = mygui_ext.FindChild(go, eft_name, false, false);
		if (o == null) {
			if (is_add) {
				o = new GameObject(eft_name);
				o.SetParent(go);
			} else return;
		}

		var eft = o.GetComponent<ItemEffect>();
		if (eft == null) {
			if (is_add) {
				eft = o.AddComponent<ItemEffect>();
			} else return;
		}

		if (is_add) eft.PlayEffect(eft_res_id);
		else eft.OnFreeItem();
	}

	/// <summary>
	/// Finds the ui_id child first and does nothing if either the object or that child is missing.
	/// </summary>
	public static void SetItemEffect(this GameObject go, string ui_id, string eft_name, string eft_res_id, bool is_add) {
		if (go) go = mygui_ext.FindChild(go, ui_id, false, true);
		if (go) SetItemEffect(go, eft_name, eft_res_id, is_add);
	}
}
