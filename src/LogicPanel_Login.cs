/*
 * Builds the login flow's panels on MyPanel2: an entry screen with the current server and start
 * button, a paged server picker, two account-transfer panels that talk to the SDK, a rule panel, a
 * platform login chooser and a network-status dialog. Most panels read and write shared state on
 * BaseMM.login.model, such as cur_server, last_Server, server_Pageinfo and the server lists. They
 * subscribe in their constructors to model or SDK events and redraw from them, and each handler
 * returns early while its panel is not visible. Entering the game, switching account and
 * restarting are handed to BaseMM.login and BaseMM.base_loader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using mygui2;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Entry screen for picking a server and starting. Depending on region it also offers account
/// switching, rules or account transfer, and six quick taps on the logo open the report bar.
/// </summary>
public class LoginEnterPanel : MyPanel2 {
	/// <summary>
	/// Server shown when the panel opens: last_Server if the model has one, otherwise the page
	/// info's recent server. When it is null the start button is hidden.
	/// </summary>
	public ServerInfoRegion m_defaultServer;
	GameObject m_changeGo;
	GameObject m_startGo;
	/// <summary>
	/// Count of logo taps, each within 2 seconds of the one before; both counters are reset on
	/// every show.
	/// </summary>
	int _logo_click_count;
	float _logo_click_time;

	public LoginEnterPanel()
		: base("enter_panel2", false, 3000) {
		_show_mode = ShowMode.ClearShowOthers;

		// Subscribed once in the constructor and never removed, so updateview must ignore events
		// while the panel is hidden.
		BaseMM.login.model.OnSelectServerUpdate += updateview;
	}
	protected override void OnInit () {
		m_changeGo = FindChild("btn_change");
		m_startGo = FindChild("btn_start");
		SetActive("btn_select_area",false);
		AddLogo ();

		// 八导礼包按钮
		GameObject btn_gameinfo = FindChild("btn_gameinfo", false, false);
		if (btn_gameinfo != null)
		{
			btn_gameinfo.SetActive(BaseApp.IsKorea);
		}
	}
	void AddLogo()
	{
		RawImage img = gameObject.FindChild<RawImage> ("logo", true, false);
		// Without a logo object nothing is set up. Without the logo texture, the image gets an
		// explicit 310x170 size instead of sizing to its content.
		if (img != null) {

			Texture2D t2 = Resources.Load ("images/loading/logo", typeof(Texture2D)) as Texture2D;
			if (t2 != null) {
				img.texture = t2; 
			} else {
				UIState state = img.state;
				state.useContentSize = UseContentSize.Size;
                RectTransform rct = state.rectTransform;
				rct.sizeDelta = new Vector2 (310, 170);
			}

			// Makes the logo clickable; OnClick handles it under the id logo.
			Button btn = GameObjectUtils.GetOrCreateComponent<Button>(img.gameObject);
			btn.transition = Selectable.Transition.None; // 点击不播动画

		}

	}
	public override bool OnPressBack() {
		return false;
	}
	protected override void OnShow () {
		BaseMM.big_loading.HideBigLoading ();
		GameObject btn_rule = this.FindChild ("btn_rule", false, false);
		if (btn_rule != null) {
			btn_rule.SetActive(BaseApp.IsJP);
		}
		GameObject inheritGo = this.FindChild ("btn_inherit", false, false);
		if (inheritGo != null) {
			// is_shenhe is read by reflection from App, with false when it can't be read. When it
			// is true the transfer button stays hidden even on JP builds.
			bool is_shenhe = ReflectionUtils2.GetStaticField<bool>(typeof(App), "is_shenhe", false);
			inheritGo.SetActive( BaseApp.IsJP && !is_shenhe);
		}
		GameObject swicthGo = this.FindChild ("btn_switch", false, false);
		if (swicthGo != null) {
			swicthGo.SetActive(!BaseApp.IsJP);
		}
		// Only the cn and cn1 language builds show the health tip; every other build clears the
		// tip text.
		if (BuilderConfig.lang_id == "cn" || BuilderConfig.lang_id == "cn1") {
			FindChild("tip",false,true).SetText(App.GetHealthGameTip()); 
		} else {
			FindChild("tip",false,true).SetText("");  
		}
		FindChild("back",false,true).GetComponent<RawImage>().texture = Resources.Load("images/loading/bg_loading",typeof(Texture)) as Texture;
		if(!BaseApp.is_from_sdk) {
			BaseMM.login.ShowLogin();
		}
		var model = BaseMM.login.model;
		_logo_click_count = 0;
		_logo_click_time = 0f;
		if (model.last_Server == null) {
			m_defaultServer = model.server_Pageinfo.recent;
		} else {
			m_defaultServer = model.last_Server;
		}
		// With neither a last nor a recent server there is nothing to enter, so start is hidden.
		// Otherwise start is shown and the server is stored in model.cur_server before updateview
		// reads it from there.
		if (m_defaultServer == null) {
			m_startGo.SetActive(false);
		} else {
			m_startGo.SetActive(true);
			model.cur_server = m_defaultServer;
			updateview(); 
			PlayEffect("34071480", m_startGo, Vector2.zero, 0f, -5);
		}

	}
	void updateview() {
		// Redraws the change-server button from model.cur_server. A non-empty err_msg puts the
		// error text in place of the server name and hides the other parts of the button.
		if (!this.Visible)
			return;
		var model0 = BaseMM.login.model;
		ServerInfoRegion server = BaseMM.login.model.cur_server;

		if (model0.server_Pageinfo.err_msg != "") {
			mygui_ext.SetText (mygui_ext.FindChild(m_changeGo,"name"), model0.server_Pageinfo.err_msg);  
			mygui_ext.FindChild(m_changeGo,"tuijian").SetActive(false); 
			mygui_ext.FindChild(m_changeGo,"state").SetActive(false); 
			mygui_ext.FindChild(m_changeGo,"Text").SetActive(false);
			mygui_ext.FindChild(m_changeGo,"huanqu").SetActive(false);
		} else {
			mygui_ext.SetText (mygui_ext.FindChild(m_changeGo,"name"), server.title);
			mygui_ext.FindChild(m_changeGo,"tuijian").SetActive(true); 
			mygui_ext.FindChild(m_changeGo,"state").SetActive(true); 
			mygui_ext.FindChild(m_changeGo,"Text").SetActive(true);
			mygui_ext.FindChild(m_changeGo,"huanqu").SetActive(true);
			// A hot value of 1 or more keeps the state marker visible; 0 or below hides it.
			if (server.hot >= 1) {
				mygui_ext.FindChild(m_changeGo,"state").SetActive(true);
			} else {
				mygui_ext.FindChild(m_changeGo,"state").SetActive(false);
			}
		}

	}
    protected override void OnClick(string id) {
        if (id == "btn_change") {
			// Both change and start are blocked while the server page info holds an error, which
			// is shown as a tip instead.
			if (BaseMM.login.model.server_Pageinfo.err_msg == "") {
            	BaseMM.login.ShowSelectServer (true);
			}else {
				BaseMM.notice.ShowTip(BaseMM.login.model.server_Pageinfo.err_msg);
			}
		} else if (id == "btn_start") {
			if (BaseMM.login.model.server_Pageinfo.err_msg == "") {
            	BaseMM.login.EnterGame();
			}else {
				BaseMM.notice.ShowTip(BaseMM.login.model.server_Pageinfo.err_msg);
			}
		} else if (id == "btn_switch") {
			BaseMM.base_loader.Restart(RestartType.ChangeAccount);
        } else if (id == "btn_gameinfo") {
            var pan = new BaseLoader.KoreanItemPanel();
			pan.Show();
		} else if (id == "logo") {
		    if (!BaseMM.report.HasReportBar)
		    {
		        // A tap within 2 seconds of the previous one extends the run; a longer gap starts
		        // a new run at 1. For example, taps at 0, 1, 2.5, 4, 5 and 6 seconds count up to
		        // 6, but a 7th tap at 9 seconds would restart the count at 1.
		        if (Time.time - _logo_click_time <= 2f)
		            _logo_click_count++;
		        else
		            _logo_click_count = 1;
		        _logo_click_time = Time.time;
		        if (_logo_click_count >= 6)
		        {
		            BaseMM.report.ShowReportBar(true);
		        }
		    }
		} else if (id == "btn_rule") {
			BaseMM.login.ShowRulePanel();
		}  else if (id == "btn_inherit") {
			BaseMM.login.ShowInheritPanel();
		}
	}
}

/// <summary>
/// Shows the account's transfer code picture and password. On show it clears both and asks the SDK
/// for a user code, and the SDK's OnUsercodeOk and OnGetpasswdOK events redraw it.
/// </summary>
public class LoginGetcodePanel : MyPanel2 {
	Text m_code_text_go;
	Text m_pass_text_go;

	public LoginGetcodePanel()
		: base("login_getcode_panel", false, 3000) {
		_hide_when_click_outside = true;
		_show_mode = ShowMode.ClearShowOthers;
		_depth = 5000;
		_background_mode = BackgroundMode.SolidColor;
        BaseMM.sdk.OnUsercodeOk += updateview;
		BaseMM.sdk.OnGetpasswdOK += updateview;   
	}
	protected override void OnInit () {
		m_code_text_go = FindChild("text_code/Text").GetComponent<Text>();
		m_pass_text_go = FindChild("text_pass/Text").GetComponent<Text>();
	}
	protected override void OnShow () {
        App.sdk.CallSDKFunc("getUserCode");

        // The stored password is cleared before a new request, so updateview cannot show a value
        // left from an earlier one.
        BaseMM.sdk.getcode_password = "";
	    m_code_text_go.text = "";
	    m_pass_text_go.text = "";
	}

	void updateview() {
		if (!this.Visible)
			return;
        var picname = BaseMM.sdk.code_picname;
		// The code picture is loaded into this panel only when the SDK supplied a non-empty name.
		if (picname != "") {
			StartTask("loadtexture", LoginControl.LoadTexture(picname, gameObject));
		}


        m_pass_text_go.text = BaseMM.sdk.getcode_password;

	}

	protected override void OnClick(string id) {
	    if (id == "btn_fresh")
	    {
            App.sdk.CallSDKFunc("getUserCode");
	        return;
	    }
		else if (id == "btnsure") {
			// The code text is sent to getInheritPwd, whose answer raises OnGetpasswdOK. An empty
			// code only shows a tip.
			string code = m_code_text_go.text; 

			if (code == "") {
				BaseMM.notice.ShowTip(Lang.GetString("login_usercode_empty"));
				return;
			}

            App.sdk.CallSDKFunc("getInheritPwd", code);
		}
	}
}

/// <summary>
/// Takes a code and password from the player and passes both to the SDK's setInheritByPwd. If
/// either field is empty it shows a tip and sends nothing.
/// </summary>
public class LoginInheritPanel : MyPanel2
{
	Text m_code_text_go;
	Text m_pass_text_go;

	public LoginInheritPanel()
		: base("login_inherit_panel", false, 3000) {
		_hide_when_click_outside = true;
		_show_mode = ShowMode.ClearShowOthers;
		_background_mode = BackgroundMode.SolidColor;
        BaseMM.sdk.OnUsercodeOk += updateview; 
	}
	protected override void OnInit () {
		m_code_text_go = FindChild("text_code/Text").GetComponent<Text>();
		m_pass_text_go = FindChild("text_pass/Text").GetComponent<Text>();
	}
	protected override void OnShow () {
        App.sdk.CallSDKFunc("getUserCode");

        m_code_text_go.text = "";
		m_pass_text_go.text = "";
	}

	/// <summary>
	/// On OnUsercodeOk only the code picture is reloaded; the code and password fields are left as
	/// they are.
	/// </summary>
	void updateview() {
		if (!this.Visible)
			return;
		var picname = BaseMM.sdk.code_picname;
		if (picname != null) {
			StartTask("loadtexture", LoginControl.LoadTexture(picname, gameObject));
		}

	}

	protected override void OnClick(string id) {
	    if (id == "btn_fresh")
	    {
            App.sdk.CallSDKFunc("getUserCode");
	        return;
	    }
		else if (id == "btnsure") {
            string code = m_code_text_go.text;
            string pwd = m_pass_text_go.text; 
            
            if (code == "") {
				BaseMM.notice.ShowTip(Lang.GetString("login_usercode_empty"));
				return;
			}
			if (pwd == "") {
				BaseMM.notice.ShowTip(Lang.GetString("login_passwrd_empty"));
				return;
			}
            App.sdk.CallSDKFunc("setInheritByPwd", code, pwd);
		}
	}
}

/// <summary>
/// Minimal login screen prefilled with the last account. Entering sends the account text as both
/// the first and third arguments of SendLogin, with an empty second.
/// </summary>
class LoginPanel3 : MyPanel2 {

    public LoginPanel3()
        : base("login_panel", false, 3000) {
        _show_mode = ShowMode.ClearShowOthers;

    }
    protected override void OnShow() {
        string account = BaseMM.login.model.GetLastAccount();
        SetText("txt_account",account);
	}
    public override bool OnPressBack() {
        return false;
    }
    protected override void OnClick(string id) {
        switch (id) {
            case "btn_enter":
                string account = GetText("txt_account");
                BaseMM.login.model.SendLogin(account, "", account);
                break;
            case "btn_select_server":
                break;
        }
    }
}

/// <summary>
/// btn_exit quits the application; btnsure only hides the panel.
/// </summary>
public class LoginRulePanel : MyPanel2
{
	public LoginRulePanel()
		: base("login_rule_panel", false, 3000) {
		_hide_when_click_outside = true;
		_show_mode = ShowMode.ClearShowOthers;
		_background_mode = BackgroundMode.SolidColor;
	}
	protected override void OnInit() {
	}
	protected override void OnShow () {
	}
	
	protected override void OnClick(string id) {
		if (id == "btn_exit") {
			Log.LogInfo("exit");
			Application.Quit();
		} else if (id == "btnsure") {
			Hide();
		}
	}
}

public class SelectQQPanel : MyPanel2
{
	//1登陆，2切换
	public int logintype=1;
	public SelectQQPanel()
		: base("select_qq_panel", false, 3000) {
		_show_mode = ShowMode.ClearShowOthers;
	}
	protected override void OnInit () {
	}
	protected override void OnShow () {	
	 
		gameObject.GetComponent<RawImage>().texture = Resources.Load("images/loading/bg_loading",typeof(Texture)) as Texture;
	}
	
	/// <summary>
	/// Both buttons behave alike except for the login type sent to the SDK: 0 for btn_qq and 1 for
	/// btn_weixin. That value is sent only when the SDK is supported and ly_name is qq. The panel
	/// hides, then calls Login or ReLogin according to logintype; any other logintype value just
	/// hides it.
	/// </summary>
	protected override void OnClick(string id) {
		if (id == "btn_qq") {
            if (App.sdk.IsSupported && BuilderConfig.ly_name == "qq")
            {
                App.sdk.CallSDKFunc("SetQQLogintype", 0);
            }
            Hide();
		    if (logintype == 1) {
				App.sdk.Login();
			} else if (logintype == 2) {
				App.sdk.ReLogin();
			}
		} else if (id == "btn_weixin") {
            if (App.sdk.IsSupported && BuilderConfig.ly_name == "qq")
            {
                App.sdk.CallSDKFunc("SetQQLogintype", 1);
            }
            Hide();
			if (logintype == 1) {
				App.sdk.Login();
			} else if (logintype == 2) {
				App.sdk.ReLogin();
			}
		}
		
	}
}

/// <summary>
/// Paged server picker. Page buttons come from model.ServerPageList, and each page's servers from
/// model.server_list keyed by page index. A page that isn't loaded is requested with
/// SendGetServerList, and OnGetServerList redraws it when it arrives. The my-server entry shows the
/// player's role servers instead.
/// </summary>
public class SelectServerPanel : MyPanel2 {
	public UnityEngine.UI.List m_PageList;
	public UnityEngine.UI.List m_serverList;
	GameObject m_serverEmptyGo;
	Toggle m_myserverToggle;
	int m_totalnum = 0;
	int m_totalpage = 0;
	int m_numPerPage = 0;
	/// <summary>
	/// m_curpage is 1-based; 0 means no page is selected and the server list stays empty.
	/// </summary>
	int m_curpage = 0;

	public SelectServerPanel()
		: base("server_panel", false, 3000) {
		_show_mode = ShowMode.ClearShowOthers;
		BaseMM.login.model.OnGetServerList += updateServers;
		BaseMM.login.model.OnRoleServerUpdate += OnRoleServerResp;
	}

	void OnRoleServerResp() {
		if (!this.Visible)
			return;
		// The empty notice shows only when the role server list is empty and the my-server toggle
		// is on.
		if (BaseMM.login.model.RoleServerList.Count <= 0 && m_myserverToggle.isOn) {
			m_serverEmptyGo.SetActive(true);
		} else {
			m_serverEmptyGo.SetActive(false);
		}
		udpateLastServer();
		updateServers();
	}

	protected override void OnInit () {
		m_PageList = FindChild("pages/pagelist").GetComponent<UnityEngine.UI.List>();
		m_serverList = FindChild("severs/list").GetComponent<UnityEngine.UI.List>();
		m_serverEmptyGo = FindChild("severs/empty",false,true);
		m_serverEmptyGo.SetActive(false);
		m_myserverToggle = FindChild("btn_myserver").GetComponent<Toggle>();
	}
	void updatePageItem(GameObject item,ServerPageinfo info) {
		// The page label comes from the index range, e.g. startindex 1 and endindex 20 give
		// S1-S20.
		mygui_ext.SetText(mygui_ext.FindChild(item, "pagename"), string.Format("S{0}-S{1}",info.startindex , info.endindex));
		mygui_ext.SetData(item, info);
	}
	protected override void OnShow () {
		PlatformInfo platInfo = MM.game_loader.model.platform;

		m_myserverToggle.isOn = false;
		var model = BaseMM.login.model;
		m_totalnum = model.server_Pageinfo.total_num;
		m_numPerPage = model.server_Pageinfo.per_num;
		m_totalpage = model.ServerPageList.Count;
		m_PageList.RemoveAllItems(false);
		m_PageList.UpdateItems<ServerPageinfo>(model.ServerPageList, updatePageItem); 
		udpateLastServer();
		m_curpage = 0;
		// Opens on page 1, selecting the item for ServerPageList[0], whenever at least one page
		// exists.
		if (m_totalpage > 0) {
			m_curpage = 1;
			m_PageList.SelectItemByData(model.ServerPageList[m_curpage - 1],true,true);
		}
		updateServers();
	}
	void updateServerItem(GameObject item, ServerInfoRegion info) {
		mygui_ext.SetText(mygui_ext.FindChild(item, "name"), info.title);
		SetStatePic (info, mygui_ext.FindChild(item, "state"));
		mygui_ext.SetData(item, info);
		// Servers whose open_flag isn't 1 are listed but can't be clicked.
		item.GetComponent<Button>().interactable = info.open_flag == 1 ? true : false;
		var headbg = mygui_ext.FindChild (item, "headbox");
		RoleServerInfo roleinfo;
		// The role head box appears only when RoleServerDic has an entry for this server_id with a
		// non-zero level.
		if (!BaseMM.login.model.RoleServerDic.TryGetValue (info.server_id, out roleinfo)) {
			headbg.SetActive (false);
			return;
		}
		if (roleinfo.level == 0) {
			headbg.SetActive (false);
			return;
		}
		headbg.SetActive (true);
		string headname = 	GetRoleHeadPic (roleinfo.prof, roleinfo.gender);
		mygui_ext.SetRawImage (mygui_ext.FindChild (headbg, "head"), headname);
		mygui_ext.SetText (mygui_ext.FindChild (headbg, "level"), "LV." + roleinfo.level);
	}

	public string GetRoleHeadPic(int prof,int gender)
	{
		// Gender 1 picks the image ending in 01, and any other gender the one ending in 02. For
		// example, prof 2 with gender 0 gives role_202. Any prof outside 1 to 3 gives null.
		if (prof == 1) {
			return gender == 1 ? "role_101" : "role_102";
		} else if (prof == 2) {

			return gender == 1 ? "role_201" : "role_202";
		} else if (prof == 3) {
			return gender == 1 ? "role_301" : "role_302";
		} 
		return null;
	}
	void udpateAllServerinfo() {
		udpateLastServer();
		updateServers();
	}
	
	void udpateLastServer() {
		if (!this.Visible) return;
		var model = BaseMM.login.model;
		// The recent-server button is always filled; the last-server row is hidden when there is
		// no last_Server.
		updateServerItem(FindChild("new/btn_new"), model.server_Pageinfo.recent);
		if (model.last_Server == null) {
			FindChild ("last").SetActive (false);
		} else {
			FindChild ("last").SetActive (true);
			updateServerItem(FindChild("last/btn_last"), model.last_Server);
		}

	}
	
	
	void updateServers() {
		if (!this.Visible) {
			return;
		}
		// The list is cleared first, so a page whose servers aren't loaded shows empty until
		// OnGetServerList calls updateServers again.
		m_serverList.RemoveAllItems (false);
		if (m_curpage == 0) {
			return;
		}
		var model = BaseMM.login.model;
		if (m_myserverToggle.isOn) {
			m_serverList.UpdateItems<RoleServerInfo>(model.RoleServerList, updateServerItem); 
		} else {		
			List<ServerInfoRegion> serverlist = new List<ServerInfoRegion>();
			// TryGetValue replaces the new list. On a miss, a request for this page is sent and
			// nothing is drawn yet.
			if(!model.server_list.TryGetValue(m_curpage,out serverlist)){
				model.SendGetServerList(m_curpage);
			}else {

				m_serverList.UpdateItems<ServerInfoRegion>(serverlist, updateServerItem);
			}
		}
	}
	protected override void OnClick(string id) {
		if (id == "btn_new") {
			BaseMM.login.model.SelectServer(BaseMM.login.model.server_Pageinfo.recent);
			this.Hide();
		} else if (id == "btn_last") {
			BaseMM.login.model.SelectServer(BaseMM.login.model.last_Server);
			this.Hide ();
		} else if (id.StartsWith("server_item")) {
			// Each row gets its ServerInfoRegion through SetData in updateServerItem, and that
			// object is read back here from the clicked sender.
			var info = mygui_ext.GetData(_cur_sender) as ServerInfoRegion;
			BaseMM.login.model.SelectServer(info);
			this.Hide ();
		}
	}
	protected override void OnChange (string id){
		if (id == "pagelist") {
			var selectpage = _cur_sender.GetComponent<ToggleGroup>().GetSelectedItem();
			// The my-server entry sits in the same toggle group as the pages. Choosing it requests
			// the role servers and redraws without changing m_curpage.
			if (selectpage.name == "btn_myserver"){
				
				var model = BaseMM.login.model;
				model.SendGetMyserver();
				updateServers();
			}else {
				var serverpage = mygui_ext.GetData(selectpage.gameObject) as ServerPageinfo;
				// pageindex becomes the 1-based key into model.server_list.
				m_curpage = serverpage.pageindex;
				m_serverEmptyGo.SetActive(false);
				updateServers();
			}
		}
	}
	private void SetStatePic(ServerInfoRegion info, GameObject stateGo) {
		// hot of 1 and hot above 1 show the state object with different sprites, and 0 or below hides it.
		stateGo.SetActive(info.hot > 0);
		if (info.hot == 1) {
			mygui_ext.SetSprite (stateGo, "login/img_huobao");
		} else if (info.hot > 1) {
			mygui_ext.SetSprite (stateGo, "login/img_xingqu");
		}
	}
}

/// <summary>
/// 显示网络状态提示 (断线，系统维护中...)
/// </summary>
public class NetworkStatusPanel : MyPanel2 
{
	/// <summary>
	/// Used two ways: as a fresh instance for each maintenance notice, and as one shared instance
	/// for disconnects.
	/// </summary>
	public NetworkStatusPanel()
        : base("network_status_panel", false, 3000) {

        _show_mode = ShowMode.ClearShowOthers;
	}

	protected override void OnShow () {
		SetText ("content/text", _text);
	}

	protected override void OnClick (string id)
	{
		// Any click in the panel runs the callback first, then hides with PlayHide when
		// _hide_when_click is set.
		if (_click_callback != null)
			_click_callback ();

		if (_hide_when_click)
			PlayHide ();
	}

	public override bool OnPressBack ()
	{
		return false;
	}

	//--- 具体实现
	string _text;
	bool _hide_when_click;
	Action _click_callback;
	/// <summary>
	/// The disconnect dialog is created once and reused, unlike maintenance dialogs.
	/// </summary>
	private static NetworkStatusPanel _disconnect_panel;
	public static void ShowMaintain(string text, Action callback) 
	{
		var panel = new NetworkStatusPanel();
        // Depth 8000 puts maintenance notices above the disconnect dialog's 7100.
        panel._depth = 8000;
		panel._text = text;
		panel._hide_when_click = true;
		panel._click_callback = callback;
		panel.Show();
	}

	/// <summary>
	/// 服务器断开连接处理
	/// </summary>
	public static void ShowDisconnect(bool bShow, bool is_kick_by_other=false)
	{
		if (bShow) {
			if (_disconnect_panel == null)
				_disconnect_panel = new NetworkStatusPanel();
			
			// While the dialog is already showing, later calls change nothing, so the first call's
			// text and callback remain.
			if (!_disconnect_panel.IsShow) {
				var text = Lang.GetString(is_kick_by_other?"error_net_kick_by_other":"error_net_disconnect");
				_disconnect_panel._depth = 7100;
				_disconnect_panel._text = text;
				_disconnect_panel._hide_when_click = true;
				_disconnect_panel._click_callback = () => { 
					RestartType type = RestartType.Reconnect;
					// Clicking restarts with Reconnect, except after a kick by another login on JP
					// builds, which restarts with ChangeAccount.
					if(is_kick_by_other && BaseApp.IsJP) type = RestartType.ChangeAccount;
					BaseMM.base_loader.Restart(type); 
				};
				_disconnect_panel._background_mode = BackgroundMode.SolidColor;
				_disconnect_panel.Show();
			}
		} else {
			// Hiding does nothing if no disconnect dialog was ever created.
			if (_disconnect_panel != null) {
				_disconnect_panel.Hide();
			}
		}
	}

	/// <summary>
	/// Visible is checked before IsShow, so IsShow is returned only when IsShow is set and Visible
	/// is not.
	/// </summary>
	public static string GetPanelState() {
		if (_disconnect_panel == null)
			return "Null";
		if (_disconnect_panel.Visible)
			return "Visible"; 
		if (_disconnect_panel.IsShow)
			return "IsShow"; 
		return "Not Show";
	}
}//class NetworkStatusPanel
