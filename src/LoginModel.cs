/*
 * Keeps the client's login state and server data, all driven by coroutines and events. SendLogin
 * stores account_info and raises LoginSuccessEvent. GetServerinfo fetches page metadata to build
 * ServerPageList, then fetches the saved last server, then shows the enter panel.
 * SendGetServerList loads one page into server_list, using the cached copy when it has one.
 * SendGetMyserver merges the player's servers into RoleServerList and RoleServerDic and saves them
 * to a per-player file, which LoadRoleServerConf reads back. SendLogin must run before
 * SendGetMyserver and AddCurLogininfo, which read account_info, and SelectServer must run before
 * AddCurLogininfo, which reads cur_server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Reflection;
using System.Text;

public class LoginModel:Model
{

	#region events

	/// <summary>
	/// These events carry no arguments, so subscribers read the result from the model's public
	/// fields after each one fires.
	/// </summary>
	public event Action LoginSuccessEvent;
	public event Action OnGetServerList; 
	public event Action OnSelectServerUpdate;
	public event Action OnRoleServerUpdate;
	public LoginControl control;

	#endregion

	#region public

	/// <summary>
	/// GetServerinfo rebuilds this list with one entry per page, and each entry's pageindex starts
	/// at 1.
	/// </summary>
	public List<ServerPageinfo> ServerPageList = new List<ServerPageinfo>();
	public ServerInfo server_Pageinfo;
    public const string LastServeridKey = "lastserverid";
	public ServerInfoRegion last_Server;
	public ServerInfoRegion cur_server;
	public AccountInfoRegion account_info;
	/// <summary>
	/// This dictionary and RoleServerList hold the same RoleServerInfo objects, keyed by server_id,
	/// and each method that changes one also changes the other.
	/// </summary>
	public Dictionary<string,RoleServerInfo> RoleServerDic = new Dictionary<string,RoleServerInfo>();
	public List<RoleServerInfo> RoleServerList = new List<RoleServerInfo> ();
	/// <summary>
	/// Pages are cached here by the index passed to SendGetServerList and stay cached until
	/// GetServerinfo clears the cache.
	/// </summary>
	public Dictionary<int,List<ServerInfoRegion>> server_list = new Dictionary<int,List<ServerInfoRegion>>();
	public void SendGetMyserver()
	{
		if(account_info == null)
		{
			Log.LogInfo("accout info is null");
			return;
		}

		Log.LogInfo("SendGetMyserver pid:{0} token:{1}",account_info.pid,account_info.region_token);
		// The request runs as a coroutine, so its result arrives later through OnRoleServerUpdate
		// rather than on return.
		Task.Run(_GetMyserverInfo(account_info.pid,account_info.region_token));
	}

	public void SendGetServerList(int pageindex)
	{
		// A cached page raises OnGetServerList at once and sends no request.
		if (server_list.ContainsKey(pageindex))
		{
			if (OnGetServerList != null)
				OnGetServerList();
		}
		else
		{
			Task.Run(_GetServerList(pageindex));
		}
	}
	public void SelectServer(ServerInfoRegion server)
	{
		Log.LogInfo("select server");
		cur_server = server;
		if (OnSelectServerUpdate != null )
			OnSelectServerUpdate();
	}

	public void SaveLastServer(string serverid)
	{
		MyPlayerPrefs.SetString(LastServeridKey, serverid);
	}

	private string GetLastServerid()
	{
		// The default "0" is the value GetServerinfo treats as having no saved last server.
		return MyPlayerPrefs.GetString(LastServeridKey ,"0");
	}

	public void SendLogin(string account, string token, string pid)
	{
		account_info = new AccountInfoRegion 
		{ 
			account = account,
			pid = pid,
			region_token = token,
		};

		SaveLastAccount(account);
		if (LoginSuccessEvent != null)
			LoginSuccessEvent();
	}

	//保存账号
	void SaveLastAccount(string account)
	{
		MyPlayerPrefs.SetString("account", account);
	}

	//获取上次登录的账号
	public string GetLastAccount()
	{
		// Returns null when no account has been saved yet.
		return MyPlayerPrefs.GetString("account" ,(string)null);
	}


	#endregion

	#region private

	private static List<ServerInfoRegion> ParseServerList(string str)
	{
		List<ServerInfoRegion> servers = new List<ServerInfoRegion>();
		var arr = MiniJSON.JsonDecode(str) as ArrayList;
		// If the text is not a JSON array, arr is null and the foreach throws a
		// NullReferenceException.
		foreach(Hashtable ht in arr)
		{
			ServerInfoRegion info = ConvertUtils.ChangeType4Hashtable<ServerInfoRegion>(ht);
			servers.Add(info);
		}
		return servers;
	}

	private static T ParseServerinfo<T>(string str) 
	{
		Hashtable hat = MiniJSON.JsonDecode(str) as Hashtable;
		T info = ConvertUtils.ChangeType4Hashtable<T>(hat);
		return info;
	}

    public IEnumerator GetServerinfo()
    {
		// The old results are cleared before the request, so a failed fetch leaves no stale pages
		// or last server behind.
		last_Server = null;
		server_Pageinfo = null;
		server_list.Clear();
		ServerPageList.Clear();

        PlatformInfo pi = MM.game_loader.model.platform;
		//report
		BaseMM.report.ReportPhase(GamePhase.Get_Server_List);

        string url = string.Format(pi.servlist_url + "?type=servinfo&{0}", control.urlargs);
        string checkip = BaseApp.GetPlatform_ServerListIp();
	
		Log.LogInfo("get server list:{0}",url);
		//big loading
		BaseMM.big_loading.SetLoadingTitle(Lang.GetString("loading_get_server_list"));
        var www = new WWWLoaderEx(url, checkip, null);
        while (!www.IsDone)
        {
			yield return null;
        }
        if (!www.HasError)
        {
			//first time request
			Log.LogInfo("server info:{0}", www.Text);
			var serverPageInfo = MiniJSON.JsonDecode(www.Text) as Hashtable;
			server_Pageinfo = new ServerInfo();
			server_Pageinfo.recent = ConvertUtils.ChangeType4Hashtable<ServerInfoRegion>(serverPageInfo["recent"]);
			server_Pageinfo.per_num = (int)serverPageInfo["per_num"];
			server_Pageinfo.total_num = (int)serverPageInfo["total_num"];
			server_Pageinfo.err_msg = (string)serverPageInfo["err_msg"];
			server_Pageinfo.start_index = (int)serverPageInfo["start_index"];

			// Any non-empty err_msg shows the enter panel with no pages and no last server, and
			// the coroutine stops there.
			if(server_Pageinfo.err_msg != "")
			{
				Log.LogError("pageinfo err:{0}", server_Pageinfo.err_msg);
				control.ShowEnterPanel(true);
				yield break;
			}

			//cal pagenum
			int per_num = server_Pageinfo.per_num;
			int total_num = server_Pageinfo.total_num;
			// Integer division rounds down and the remainder check adds one page for any partial
			// page. For example, total_num 25 and per_num 10 give 2, then 3 pages. A per_num of 0
			// throws a DivideByZeroException.
			int page_num = total_num/per_num;
			if(total_num%per_num>0)
				page_num++;

			for(int i=0;i<page_num;i++)
			{
				ServerPageinfo spage = new ServerPageinfo();

				int startindex = i*per_num + server_Pageinfo.start_index;
				int endindex = (i+1)*per_num + server_Pageinfo.start_index - 1;

				// Only the last page is clamped. With start_index 1, total 25 and per 10, the
				// pages span 1–10, 11–20 and 21–30, and the last one is cut to 21–25.
				if(endindex > total_num+server_Pageinfo.start_index-1)
				{
					endindex = total_num+server_Pageinfo.start_index-1;
				}
				spage.startindex = startindex;
				spage.endindex = endindex;
				spage.pageindex = i+1;

				ServerPageList.Add(spage);
			}
		}
		else
		{
			// On failure, an error is shown with control.Start as the retry action, and the
			// last-server request is skipped.
			BaseApp.ShowLoadError("get serverlist", new Action(control.Start), www, GamePhase.Get_Server_List);
			yield break;
		}

		//get last severinfo
		var last_server_id = MyPlayerPrefs.GetString(LastServeridKey, "0");
		// The second request is made only when a server id was saved earlier through
		// SaveLastServer.
		if (last_server_id != "0")
		{
			Log.LogInfo("get last server:{0}", last_server_id);
			url = string.Format(pi.servlist_url + "?server_id={0}&{1}", last_server_id, control.urlargs);
			www = new WWWLoaderEx(url, checkip, null);
			while (!www.IsDone)
			{
				yield return null;
			}
			if (!www.HasError)
			{
				Log.LogInfo ("get last server:{0}" , www.Text);
				last_Server = ParseServerinfo<ServerInfoRegion>(www.Text);
			}
			else
			{
				BaseApp.ShowLoadError("get last server", new Action(control.Start), www, GamePhase.Get_Server_List);
				yield break;
			}
		}
		else {
			Log.LogInfo("last server is null");
		}

		// This line is reached only when the page request succeeded and the last-server request
		// either succeeded or was skipped.
		control.ShowEnterPanel(true);
    }

	#endregion
	
	IEnumerator _GetMyserverInfo(string pid, string token)
	{
		string url = string.Format(BaseApp.GetPlatform_CharacterInfoUrl()+"?type=servinfo&pid={0}&{1}", pid, control.urlargs);
		string checkip=BaseApp.GetPlatform_ServerListIp();
		Log.LogInfo("url:{0}",url);
		WWWLoaderEx www = new WWWLoaderEx(url, checkip, null);
		while(!www.IsDone)
		{
			yield return null;
		}
		if(!www.HasError)
		{
			Log.LogInfo("GetMyserverList, text:{0}",www.Text);
			var hs =MiniJSON.JsonDecode(www.Text) as Hashtable;
			var is_new = HashtableUtils.GetInt(hs,"is_new");
			var serverarr = HashtableUtils.GetArrayList(hs, "serverinfo");
			// A response without serverinfo ends the coroutine without saving and without raising
			// OnRoleServerUpdate.
			if(serverarr == null)
			{
				Log.LogInfo("serverarr is null");
				yield break;
			}
			// When is_new is 1, the response replaces the list, so servers missing from it are
			// dropped. Known servers keep their existing objects, which have their server fields
			// refreshed while level, prof and gender stay as they were.
			if(is_new == 1)
			{
				Log.LogInfo("belive server");
				RoleServerList.Clear();
				foreach(Hashtable o in serverarr)
				{
					var pi = ConvertUtils.ChangeType4Hashtable<RoleServerInfo>(o);
					RoleServerInfo oldinfo;
					if(RoleServerDic.TryGetValue(pi.server_id,out oldinfo))
					{
						oldinfo.id = pi.id;
						oldinfo.server_id= pi.server_id;
						oldinfo.title= pi.title;
						oldinfo.login_ip= pi.login_ip;
						oldinfo.login_url= pi.login_url;
						oldinfo.report_url= pi.report_url;
						oldinfo.hot= pi.hot;
						oldinfo.open_flag= pi.open_flag;
						oldinfo.is_recent= pi.is_recent;
						Log.LogInfo("copy to old info");
						RoleServerList.Add(oldinfo);
					}
					else
					{
						Log.LogInfo("is new info");
						RoleServerList.Add(pi);
					}
				}
				//update dic
				RoleServerDic.Clear();
				for(int i=0;i<RoleServerList.Count;i++)
				{
					PrintStruct(RoleServerList[i]);
					// Dictionary.Add throws an exception if the response lists the same server_id
					// twice.
					RoleServerDic.Add(RoleServerList[i].server_id,RoleServerList[i]);
				}
			}
			else
			{
				//this old,second time
				Log.LogInfo("belive my servernum,only add");
				// Otherwise the response only adds servers: known server_ids are left unchanged
				// and nothing is removed.
				foreach(Hashtable o in serverarr)
				{
					var pi = ConvertUtils.ChangeType4Hashtable<RoleServerInfo>(o);
					RoleServerInfo oldinfo;
					if(RoleServerDic.TryGetValue(pi.server_id,out oldinfo))
					{
						Log.LogInfo("copy to old info");
					}
					else
					{
						Log.LogInfo("is new info");
						RoleServerList.Add(pi);
						RoleServerDic.Add(pi.server_id,pi);
					}
				}
			}

			Log.LogInfo("server num:{0}",RoleServerList.Count);
			// The file is saved under the pid the request was made with, matching the path
			// LoadRoleServerConf reads.
			SaveRoleServerConf(pid);
		}
		else
		{
			AppLoader.ShowLoadError( new Action(control.Start));
			yield break;
		}
		// This event is raised only after a successful response that contained a server array.
		if(OnRoleServerUpdate != null)
			OnRoleServerUpdate();
	}

	IEnumerator _GetServerList(int pageindex)
	{
		var pi = MM.game_loader.model.platform;
		Log.AddTempLog("pi:"+pi);
		string url = string.Format(pi.servlist_url + "?pageid={0}&{1}", pageindex, control.urlargs);
		string checkip = BaseApp.GetPlatform_ServerListIp();
		Log.LogInfo("url:{0}",url);
		WWWLoaderEx www = new WWWLoaderEx(url, checkip, null);
		while(!www.IsDone)
		{
			yield return null;
		}
		if(!www.HasError)
		{
			Log.LogInfo("ParseServerList, text:{0}",www.Text);
			// The indexer overwrites any entry already stored for this page.
			server_list[pageindex] = ParseServerList(www.Text);
		}
		else
		{
			AppLoader.ShowLoadError( new Action(control.Start));
			yield break;
		}

		if (OnGetServerList != null)
			OnGetServerList();
	}
	/// <summary>
	/// Builds a role entry from cur_server and the character's level, profession and gender, always
	/// setting open_flag to 1. Both cur_server and account_info must already be set.
	/// </summary>
	public void AddCurLogininfo(int level,int prof,int gender)
	{
		RoleServerInfo info = new RoleServerInfo();
		info.id = cur_server.id;
		info.server_id = cur_server.server_id;
		info.title = cur_server.title;
		info.login_url = cur_server.login_url;
		info.login_ip = cur_server.login_ip;
		info.report_url = cur_server.report_url;
		info.hot = cur_server.hot;
		info.is_recent = cur_server.is_recent;
		info.open_flag = 1;
		info.level = level;
		info.prof = prof;
		info.gender = gender;

		//add if this a new one
		RoleServerInfo stroleInfo;
		if(RoleServerDic.TryGetValue(cur_server.server_id,out stroleInfo))
		{
			// An existing entry is changed and saved only when the new level is higher. An equal
			// or lower level returns at once without saving.
			if(stroleInfo.level<info.level)
			{
				stroleInfo.level = level;
				stroleInfo.prof = prof;
				stroleInfo.gender = gender;
				Log.LogInfo("update new info,level:{0} prof;{1} gender:{2}",level,prof,gender);
			}
			else
			{
				//no need to update,ret
				return;
			}

		}
		else
		{
			Log.LogInfo("save new info,level:{0} prof;{1} gender:{2}",level,prof,gender);
			RoleServerDic.Add(cur_server.server_id,info);
			RoleServerList.Add(info);
		}
		SaveRoleServerConf(account_info.pid);
	}
	public bool LoadRoleServerConf(string playerid)
	{
		// Both collections are cleared first, so a missing file or a version mismatch leaves them
		// empty while the method returns false.
		RoleServerDic.Clear();
		RoleServerList.Clear();
		string path = Path.Combine(App.GetLocalSavePath(null),"roleserver-"+playerid);
		if(File.Exists(path))
		{
			Log.LogInfo("load from path:{0}",path);
			byte[] gzipdata = File.ReadAllBytes(path);
			byte[] buffer = ZipUtils.DecompressFast(gzipdata);
			MemoryStream ms = new MemoryStream(buffer,false);
			BinaryReader br = new BinaryReader(ms);
			//version
			int versoin = br.ReadInt32();
			// The file starts with a version number, and only files written with version 4 are
			// read.
			if(version_num != versoin)
			{
				Log.LogInfo("version not match");
				return false;
			}
			int servernum = br.ReadInt32();
			// The fields are read in exactly the order SaveRoleServerConf writes them, and any
			// change must be made to both methods.
			for(int i=0;i<servernum;i++)
			{
				RoleServerInfo info = new RoleServerInfo();
				info.id = br.ReadInt32();
				info.server_id = br.ReadString();
				info.title = br.ReadString();
				info.login_url = br.ReadString();
				info.report_url = br.ReadString();
				info.hot = br.ReadInt32();
				info.is_recent = br.ReadInt32();
				info.level = br.ReadInt32();
				info.prof = br.ReadInt32();
				info.gender = br.ReadInt32();
				info.login_ip = br.ReadString();
				info.open_flag = br.ReadInt32();

				// A file with a duplicate server_id makes Dictionary.Add throw an exception.
				RoleServerDic.Add(info.server_id,info);

				RoleServerList.Add(info);
				PrintStruct(info);
			}
			Log.LogInfo("get servernum{0}",RoleServerDic.Count);
		}
		else
		{
			Log.LogInfo("login config file is lose");
			return false;
		}
		return true;
	}
	/// <summary>
	/// Logs the value's ToString, then every public field and property as name:value; pairs, using
	/// reflection on the static type T rather than the runtime type.
	/// </summary>
	public static void PrintStruct<T>(T info)
	{
		var msg = new StringBuilder();
		Type type = typeof(T);
		msg.Append(info.ToString());
		msg.Append("\n");
		var fs= type.GetFields();
		for(int i=0;i<fs.Length;i++)
		{
			FieldInfo f = fs[i];
			msg.Append(f.Name);
			msg.Append(":");
			msg.Append(f.GetValue(info));
			msg.Append(";");
		}
		var ps= type.GetProperties();
		for(int i=0;i<ps.Length;i++)
		{
			PropertyInfo p = ps[i];
			msg.Append(p.Name);
			msg.Append(":");
			msg.Append(p.GetValue(info,null));
			msg.Append(";");
		}
		Log.LogInfo(msg.ToString());

	}
	/// <summary>
	/// Writes version 4, the entry count, then each entry's fields in the order LoadRoleServerConf
	/// reads them. BinaryWriter.Write throws an ArgumentNullException if any string field is null.
	/// </summary>
	public void SaveRoleServerConf(string playerid)
	{
		StringBuilder sb = new StringBuilder();
		string path = Path.Combine(App.GetLocalSavePath(null),"roleserver-"+playerid);
		Log.LogInfo("save to path:{0} num:{1}",path,RoleServerDic.Count);
		MemoryStream ms = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(ms);
		//version
		bw.Write(version_num);
		bw.Write(RoleServerDic.Count);
		// Entries are written in dictionary enumeration order, which may differ from the order of
		// RoleServerList.
		foreach(var kv in RoleServerDic)
		{
			bw.Write(kv.Value.id);
			bw.Write(kv.Value.server_id);
			bw.Write(kv.Value.title);
			bw.Write(kv.Value.login_url);
			bw.Write(kv.Value.report_url);
			bw.Write(kv.Value.hot);
			bw.Write(kv.Value.is_recent);
			bw.Write(kv.Value.level);
			bw.Write(kv.Value.prof);
			bw.Write(kv.Value.gender);
			bw.Write(kv.Value.login_ip);
			bw.Write(kv.Value.open_flag);

			PrintStruct(kv.Value);
		}
		byte[] buffer = ms.GetBuffer();
		byte[] gzipdata = ZipUtils.Compress(buffer);
		File.WriteAllBytes(path,gzipdata);
	}
	
    /// <summary>
    /// The version written at the start of the file and checked
    /// when it is loaded.
    /// </summary>
    public const int version_num = 4;

}
