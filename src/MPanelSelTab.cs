/*
 * Opens a panel on a chosen tab. A subclass of MPanelSelTabCtrl declares a _main_panel field. The
 * controller finds that field by reflection and creates the panel on first show through its
 * parameterless constructor. On each show it stores the wanted tab and sub-tab names on the panel,
 * then calls Show. When the panel's menu component initializes, OnInitComp selects the stored tab
 * on the ToggleGroup and then sets the name to an empty string.
 */
using UnityEngine.UI;
using System;
using System.Reflection;

// 果然跟 as 语言一样需要
// 一定要加这个类，因为需要取得 TabType
public abstract class MPanelSelTab : mygui2.MyPanel2
{
    /// <summary>
    /// The short constructors default to no local resources, depth 3000 and the menu id
    /// "menu_list".
    /// </summary>
    public MPanelSelTab(string res_path)
        : base(res_path, false, 3000)
    {
        _menu_name = "menu_list";
    }

    public MPanelSelTab(string res_path, string menu_name)
        : base(res_path, false, 3000)
    {
        _menu_name = menu_name;
    }

    public MPanelSelTab(string res_path, bool use_local_res, int depth)
        : base(res_path, use_local_res, depth)
    {
        _menu_name = "menu_list";
    }

    public MPanelSelTab(string res_path, bool use_local_res, int depth, string menu_name)
        : base(res_path, use_local_res, depth)
    {
        _menu_name = menu_name;
    }

    // tab_name
    private string _menu_name;

    // name for last active TabType
    public string sel_tab_name;
    public string sel_sub_tab_name;

    // 真正的主面板是否能自动设置 list.sel_item
    protected bool _is_sel_move_to = false;

    /// <summary>
    /// Only the component whose id equals _menu_name is handled. _cur_sender must be a ToggleGroup
    /// here; otherwise the as cast yields null and the call throws.
    /// </summary>
    protected override void OnInitComp(string id)
    {
        // 更新选项卡
        if (id == _menu_name)
        {
            if (sel_tab_name != null)
            {
                // _is_sel_move_to chooses SelectAndMoveTo over SelectItemById.
                if (_is_sel_move_to)
                    (_cur_sender as ToggleGroup).SelectAndMoveTo(sel_tab_name);
                else
                    (_cur_sender as ToggleGroup).SelectItemById(sel_tab_name);

                // 问题1：由 Control 的 ShowPanel 更换到主面板的 ShowPanel 时会出问题
                sel_tab_name = "";
            }
        }
    }
}

public abstract class MPanelSelTabCtrl : Control
{
    FieldInfo _field;
    public MPanelSelTabCtrl()
    {
        // Looks the field up on the runtime subclass, public or not. If the field is missing, an
        // error is logged and _field stays null, so MainPanel and _ShowPanel would then throw.
        _field = this.GetType().GetField("_main_panel", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        if(_field == null)
        {
            Log.LogError("{0} 中缺少字段 _main_panel", this.GetType().Name);
        }
    }

    // 主面板
    public MPanelSelTab MainPanel
    {
        get 
        {
            // Null until the panel is first shown, because _ShowPanel creates it lazily.
            return _field.GetValue(this) as MPanelSelTab;
        }
    }

    /// <summary>
    /// Subclasses can override this to block the show; all three ShowMainPanel overloads consult
    /// it.
    /// </summary>
    protected virtual bool BeforeShowMainPanelCheck()
    {
        return true;
    }

    public void ShowMainPanel()
    {
        if(BeforeShowMainPanelCheck())  _ShowPanel();
    }

    // sel_tab_id 参数请使用静态变量 MainPanel.Type.XXX
    public void ShowMainPanel(string sel_tab_id, string sel_sub_id = "")
    {
        if(BeforeShowMainPanelCheck())  _ShowPanel(sel_tab_id, sel_sub_id);
    }

    // 参数1：sel_tab_id 参数请使用静态变量 MainPanel.Type.XXX
    // 如果对应的值未找到则显示首界面
    public void ShowMainPanel(string sel_tab_id, int sel_sub_id)
    {
        // The int sub id is passed on as its string, so 5 becomes "5".
        if(BeforeShowMainPanelCheck())  _ShowPanel(sel_tab_id, sel_sub_id.ToString());
    }

    protected void _ShowPanel(string sel_tab_name = null, string sel_sub_tab_name = null)
    {
        MPanelSelTab panel = _field.GetValue(this) as MPanelSelTab;
        if (panel == null)
        {
            // Needs a parameterless constructor on the field's declared type. The new panel is
            // stored back in the field, so later shows reuse it.
            panel = Activator.CreateInstance(_field.FieldType) as MPanelSelTab;
            _field.SetValue(this, panel);
        }

        // Assigned on every call, so a call without names sets both to null and overwrites an
        // earlier choice.
        panel.sel_tab_name = sel_tab_name;
        panel.sel_sub_tab_name = sel_sub_tab_name;

        panel.Show();
    }
}
