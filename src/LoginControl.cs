/*
 * Drives the login flow. Start builds the channel query string and starts the server-list fetch on
 * a reusable Task. ShowLogin then picks either the in-game LoginPanel3 or an SDK login route, and
 * EnterGame hands the account and chosen server to the base loader. After a successful login, a
 * coroutine checks the account against the platform's activation URL and, when the check fails,
 * keeps an input dialog open until a code is accepted.
 */
using System.Collections;
using UnityEngine;

public class LoginControl : Control {
	public LoginModel model;
	LoginPanel3 _login_panel;
	LoginEnterPanel m_enterpanel;
	SelectServerPanel m_serverPanel;
	SelectQQPanel m_selectqqpanel;
	Task m_servertask = null;
	LoginInheritPanel m_inherpanel;
	LoginGetcodePanel m_getcodePanel;
	LoginRulePanel m_rulepanel;
	public string unionid = "0";
	public string urlargs = "";

	public LoginControl () {
		model.LoginSuccessEvent += OnLoginSucceeded;
	}

	public void InitUnionid () {
		unionid = ReflectionUtils2.GetStaticField<string> (typeof(BuilderConfig), "ly_id", "");
		if (App.sdk.IsSupported && BuilderConfig.os_name == "android" && BuilderConfig.ly_name == "kl") {
			unionid = App.sdk.CallSDKFuncString ("getKunlunUnionId");
		}
		// With ly_name "kl" and os_name "android", this gives
		// "ly_name=kl&os_name=android&kl_unition_id=<unionid>&version=...". The values are
		// inserted as they are, without URL encoding.
		urlargs = string.Format ("ly_name={0}&os_name={1}&kl_unition_id={2}&version={3}&pack_name={4}",
			BuilderConfig.ly_name, BuilderConfig.os_name, unionid, BuilderConfig.local_version,
			BuilderConfig.app_id_prefix);
	}

	public void ShowSelectServer (bool flag = true) {
		if (model.account_info == null) {
			Log.LogInfo ("account is null");
			ShowLogin ();
			return;
		}
		model.LoadRoleServerConf (model.account_info.pid);

		ShowPanel<SelectServerPanel> (ref m_serverPanel, flag);
	}

	public void ShowInheritPanel () {
		ShowPanel<LoginInheritPanel> (ref m_inherpanel);
	}

	public void ShowRulePanel () {
		ShowPanel<LoginRulePanel> (ref m_rulepanel);
	}

	public void ShowGetcodePanel () {
		ShowPanel<LoginGetcodePanel> (ref m_getcodePanel);
	}

	/// <summary>
	/// The panel is created here rather than inside ShowPanel so that logintype can be set before
	/// it is shown. Pass 1 for a fresh login and 2 for a change of account while an account is
	/// already held.
	/// </summary>
	public void ShowQQselectPanel (int logintype) {
		if (m_selectqqpanel == null)
			m_selectqqpanel = new SelectQQPanel ();
		m_selectqqpanel.logintype = logintype;
		ShowPanel<SelectQQPanel> (ref m_selectqqpanel);
	}

	/// <summary>
	/// InitUnionid runs on every call. The fetch task is reused, so a second call while it is
	/// running starts no parallel server-list request.
	/// </summary>
	public void Start () {
		InitUnionid();

		Log.LogGameState ("LoginControl.Start");
		if (m_servertask == null)
			m_servertask = new Task ();
		if (m_servertask.IsRunning)
			return;

		m_servertask.Start (model.GetServerinfo ());
	}

	/// <summary>
	/// The "cn1" language and builds without SDK support always get LoginPanel3. SDK builds use the
	/// qq select panel, "autologin" for JP, or Login. ReLogin is used only on a ChangeAccount
	/// restart while an account is still held.
	/// </summary>
	public void ShowLogin () {
		if (BuilderConfig.lang_id == "cn1") {
			ShowPanel<LoginPanel3> (ref _login_panel);
		} else if (App.sdk.IsSupported) {
			App.sdk.SetModelCallback (BaseMM.sdk);
			// An SDK login already under way is left to finish, so no second login is started.
			if (BaseApp.is_from_sdk && BaseMM.sdk.isSdkLogin){
				return;
			}
			if (BaseApp.restart_type == RestartType.ChangeAccount) {
				if (model.account_info == null) {
					if (BuilderConfig.ly_name == "qq"){
						ShowQQselectPanel(1);
					}else if (BaseApp.IsJP){
						App.sdk.CallSDKFunc("autologin");
					} else {
						App.sdk.Login ();
					}
				} else {
					if (BuilderConfig.ly_name == "qq"){
						ShowQQselectPanel(2);
					}else if (BaseApp.IsJP){
						App.sdk.CallSDKFunc("autologin");
					} else {
						App.sdk.ReLogin ();
					}
				}
			} else {
				if (BuilderConfig.ly_name == "qq"){
					ShowQQselectPanel(1);
				}else if (BaseApp.IsJP){
					App.sdk.CallSDKFunc("autologin");
				} else {
					App.sdk.Login ();
				}
			}

		} else {
			ShowPanel<LoginPanel3> (ref _login_panel);
		}
	}

	public void ShowEnterPanel (bool flag = true) {
		BaseMM.report.ReportPhase (GamePhase.Show_Enter_Panel);
		ShowPanel<LoginEnterPanel> (ref m_enterpanel, flag);
	}

	void OnLoginSucceeded () {
		HidePanels (_login_panel);
		ShowPanel<LoginInheritPanel> (ref m_inherpanel, false);
		CheckJiHuoMa ();
	}

	/// <summary>
	/// The server is saved before the account check, so it is remembered even when the login screen
	/// is shown instead. cur_server must be set before this call. Nothing is entered while the
	/// activation check runs.
	/// </summary>
	public void EnterGame () {
		if (_task_jhm != null && _task_jhm.IsRunning)
			return;
		model.SaveLastServer (model.cur_server.server_id);
		if (model.account_info == null) {
			Log.LogInfo ("account is null");
			ShowLogin ();
		} else {
			Log.LogInfo ("account is ok");
			BaseMM.base_loader.LoginGameServer (BaseMM.login.model.account_info, model.cur_server);
		}
	}

	#region Ji Huo Ma
	Task _task_jhm;

	/// <summary>
	/// The URLs are read by field name from the platform object. An empty verify URL stops any
	/// running check, and no dialog is shown.
	/// </summary>
	void CheckJiHuoMa () {
		string verify_url = ReflectionUtils2.GetFieldValue (MM.game_loader.model.platform, "active_url") as string;
		string get_url = ReflectionUtils2.GetFieldValue (MM.game_loader.model.platform, "get_actcode_url") as string;

		if (string.IsNullOrEmpty (verify_url)) {
			if (_task_jhm != null)
				_task_jhm.Stop ();
			return;
		}

		if (_task_jhm == null)
			_task_jhm = new Task ();
		_task_jhm.Start (_CheckJiHuoMa (verify_url, get_url));
	}

	/// <summary>
	/// The code is passed as an empty string for the first status query and as the typed text when
	/// the user confirms.
	/// </summary>
	static string FormatUrl_jhm (string url, string account, string code) {
		return string.Format ("{0}?account={1}&code={2}&os_name={3}&ly_name={4}&version={5}",
			url, account, code,
			BuilderConfig.os_name, BuilderConfig.ly_name, BuilderConfig.local_version);
	}

	/// <summary>
	/// Reads a file from persistentDataPath and sets it as the texture of the RawImage on the child
	/// named "code" under parentGo.
	/// </summary>
	public static IEnumerator LoadTexture (string name, GameObject parentGo) {
		string sPath = "file://" + Application.persistentDataPath + "/" + name;
		using (WWW www = new WWW (sPath)) {
			yield return www;
			if (www.error != null) {
				Log.LogError ("load texture error:{0}", www.error);
			} else if (www.isDone) {
				mygui_ext.FindChild (parentGo, "code", false).GetComponent<UnityEngine.UI.RawImage> ().texture = www.texture;
			}
		}
			
	}

	/// <summary>
	/// First this polls the verify URL until a response arrives, retrying after network errors. An
	/// err_id of 0 ends the check. Any other value opens the input dialog.
	/// </summary>
	IEnumerator _CheckJiHuoMa (string verify_url, string get_url) {
		var acct = model.account_info;
		Log.LogInfo ("_CheckJiHuoMa, account:{0}, verify_url:{1}, get_url:{2}", acct.account, verify_url, get_url);

		for (; ;) {
			string url = FormatUrl_jhm (verify_url, acct.account, "");
			var wwwl = new WWWLoaderEx (url);
			while (!wwwl.IsDone)
				yield return null;
			if (wwwl.HasError) {
				yield return 5000;
				continue;
			}
			Log.LogInfo ("status:{0}", wwwl.Text);
			var json = MiniJSON.JsonDecode (wwwl.Text) as Hashtable;
			int err_id = HashtableUtils.GetInt (json, "err_id");
			if (err_id == 0) {
				if (App.is_test_169)
					BaseMM.notice.ShowTip ("激活码检测OK(仅169弹该消息)");
				yield break;
			}
			break;
		}

		// With auto_close off, the dialog stays up after button presses. It is left only when a
		// code passes.
		var panel = new BaseMessagePanel {
			title = "账号激活",
			content = "请输入您的激活码:",
			has_input = true,
			btn2 = "确定",
			auto_close = false,
			hide_when_leave_scene = false
		};
		if (Application.isEditor) {
			panel.has_close = true;
		}
		// Button index 1 opens get_url, so that button is added only when a URL exists.
		if (!string.IsNullOrEmpty (get_url)) {
			panel.btn1 = "获取";
		}
		panel.Show ();
		Task.SetLeave (panel.PlayHide);

		for (; ;) {
			int result = panel.result_btn_idx;

			if (result == 1) {
				Application.OpenURL (get_url);
			} else if (result == 2) {
				string input = panel.result_input_text;
				// A press with empty input sends nothing. A network error or a rejected code shows
				// a message and leaves the dialog open for another try.
				if (!string.IsNullOrEmpty (input)) {
					string url = FormatUrl_jhm (verify_url, acct.account, input);
					var wwwl = new WWWLoaderEx (url);
					while (!wwwl.IsDone)
						yield return null;
					if (wwwl.HasError) {
						BaseApp.ShowLoadError ("网络错误, 请重试", null, wwwl);
					} else {
						Log.LogInfo ("status:{0}", wwwl.Text);
						var json = MiniJSON.JsonDecode (wwwl.Text) as Hashtable;
						int err_id = HashtableUtils.GetInt (json, "err_id");
						if (err_id == 0) {
							BaseMM.notice.ShowTip ("激活码检测通过");
							yield break;
						} else {
							string err_msg = HashtableUtils.GetString (json, "err_msg");
							BaseMM.notice.ShowTip (err_msg);
						}
					}
				}
			}

			// The press is cleared every frame, so one click opens the URL or sends the request
			// only once.
			panel.result_btn_idx = 0;
			yield return null;
		}
	}
	#endregion
}
