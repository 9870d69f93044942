/*
 * Base for UI logic that consumes a panel's pending sub-tab. SelSubTab passes the name to the
 * overridable OnSelSubTab and then empties it, so a repeated call passes an empty string.
 */
using UnityEngine;
using mygui2;
using UnityEngine.UI;

// 一定要加这个类，因为需要取得 TabType
public abstract class UiLogicSelTab : UILogic
{
    // 这个函数中调用 OnSelSubTab 是为了统一存储（如存储为 panel.subtab）
    // 是否统一接口可以下面这个接口 syb_id
    // 设计2：sub_id 是作为 active 的参数，跟 tab_id 无关
    //   问题1：ShowMainPanel(12,5) 需要取到其他 panel 信息
    public virtual void SelSubTab(MPanelSelTab mpanel)
    {
        OnSelSubTab(mpanel.sel_sub_tab_name);

        mpanel.sel_sub_tab_name = "";
    }

    /// <summary>
    /// Does nothing by default; subclasses override it to act on the sub-tab id.
    /// </summary>
    public virtual void OnSelSubTab(string sel_sub_id)
    {
    }
}
