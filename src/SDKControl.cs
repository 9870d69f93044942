/*
 * Receives native SDK callbacks through ISdkCallBack and turns them into client state and C#
 * events. LoginSuccess forwards credentials to the login model, and LoginOut clears the account
 * before notifying listeners. The password-code callbacks store their value in a public field
 * before raising their event, so handlers read the field. OnDialogResult dispatches generic dialog
 * results by button index to those same handlers or to the ads event. The promotion callbacks
 * extract productId from the JSON and pass it on with the raw arguments.
 */
using UnityEngine;
using System.Collections;
using System;

public class SDKControl : Control, ISdkCallBack
{
    /// <summary>
    /// Set by LoginSuccess and cleared by LoginOut.
    /// </summary>
    public bool isSdkLogin = false;
    //用户修改密码的验证码
    public string getcode_password = "";
    //用户修改密码的图片
    public string code_picname = "";
    /// <summary>
    /// 用户退出登录
    /// </summary>
    public event Action OnLoginOutEvent;
	/// <summary>
	/// 获取促销
	/// </summary>
	public event Action<string , string , string, string> OnGetPromotions;

	/// <summary>
	/// 消耗促销购买
	/// </summary>
	public event Action<string, string, string, string> OnCosumePromotions;

    public event Action<string> OnGetMyFacebookInfo;

    public event Action<string> OnInviteFacebookOk;

	//GoogleScore提交
	public event Action<string> OnGoogleScoreOk;

	//unityAds回调
	public event Action<string> OnUnityAdsFinish;
    /// <summary>
    /// 获取用户名获取图片验证码, 用于修改密码
    /// </summary>
    public event Action OnUsercodeOk;

    /// <summary>
    /// 获取用户名收到邮箱验证码, 用于修改密码
    /// </summary>
    public event Action OnGetpasswdOK;

    public override void OnAppInit()
    {
    }

    /// <summary>
    /// OnDialogResult matches these indices, so they must equal the values the native side sends.
    /// </summary>
    public const int GetInheritPwdOK_index = 10;         // 获取用户名收到邮箱验证码
    public const int GetUsercodeOK_index = 11;         // 获取用户名获取图片验证码

	public const int UnityAds_index = 12;		//unity广告展示


    public void getInheritPwdOK(string password)  // 获取用户名收到邮箱验证码
    {
        Log.LogInfo("getInheritPwdOK ok:{0}", password);
        // Stored before the event fires, so OnGetpasswdOK handlers can read getcode_password.
        getcode_password = password;
        
        if (OnGetpasswdOK != null)
            OnGetpasswdOK();
    }

    public void getUsercodeOK(string picname)   // 获取用户名获取图片验证码
    {
        Log.LogInfo("get picname ok:{0}", picname);
        // Stored before the event fires, so OnUsercodeOk handlers can read code_picname.
        code_picname = picname;

        if (OnUsercodeOk != null)
            OnUsercodeOk();
    }

	public void getsubmitGoogleCallback(string name){
		if (OnGoogleScoreOk != null)
			OnGoogleScoreOk(name);
	}

    public void LoginSuccess(string accoount, string token, string pid)
    {
        Log.LogInfo("login sucess :{0} ", accoount);
        isSdkLogin = true;
        BaseMM.login.model.SendLogin(accoount, token, pid);
    }

    public void LoginOut(string loginoutStr)   // 账号退出
    {
        Log.LogInfo("loginoutStr:{0} clear account info", loginoutStr);
        isSdkLogin = false;
        // Account info is cleared before OnLoginOutEvent fires, and on iOS under IsLyTw the
        // Facebook float is hidden first.
        BaseMM.login.model.account_info = null;
        if (BaseApp.IsLyTw && BuilderConfig.os_name == "ios") 
        {
            App.sdk.CallSDKFunc("hidefacebookFloat");
        }

        if (OnLoginOutEvent != null)
            OnLoginOutEvent();
    }

    /// <summary>
    /// Does nothing when the SDK is not supported.
    /// </summary>
    public void copyToClipboard(string text)
    {
        if (App.sdk.IsSupported)
        {
            App.sdk.CallSDKFunc("copyToClipboard",  text);
        }
    }

	public void addBugglyData(string key, string value)
	{
		if(App.sdk.IsSupported)
		{
			App.sdk.CallSDKFunc("setBugglyData", key, value);
		}
	}

    /// <summary>
    /// Returns null when the key is absent, when the value is not a string (the cast throws and is
    /// caught) or when ht itself is null.
    /// </summary>
    string getproductid(Hashtable ht)
    {
        try
        {
            return (string)ht["productId"];
        }
        catch (System.Exception)
        {
            return null;
        }
    }

	//　返回所有的促销品
	public void getPromotionsBack(string OriginalJson, string itemtype , string Signature)
	{
		Log.LogInfo("getPromotionsBack:getOriginalJson:{0} itemtype:{1} getSignature:{2}", OriginalJson, itemtype , Signature);
        // If the JSON is not an object, info is null and productId becomes null, but the event
        // still fires with the raw JSON.
        Hashtable info = MiniJSON.JsonDecode(OriginalJson) as Hashtable;
        string productId = getproductid(info);
		if (OnGetPromotions != null)
			OnGetPromotions(productId, OriginalJson, itemtype , Signature);
	}

	public void consumPromotionsOK(string OriginalJson, string itemtype , string Signature)
	{
		Log.LogInfo("consumPromotionsOK:getOriginalJson:{0} itemtype:{1} getSignature:{2}", OriginalJson, itemtype , Signature);
        Hashtable info = MiniJSON.JsonDecode(OriginalJson) as Hashtable;
        string productId = getproductid(info);
		if (OnCosumePromotions != null)
			OnCosumePromotions(productId, OriginalJson, itemtype , Signature);
	}

    public void OnDialogResult(string context, int btn_index)
    {
        if (btn_index == GetInheritPwdOK_index)
        {
            getInheritPwdOK(context);
        }
        else if (btn_index == GetUsercodeOK_index)
        {
            getUsercodeOK(context);
        }
		else if(btn_index == UnityAds_index)
		{
			Log.LogInfo("get content:{0}", context);
			// Context is "itemID,flag". For example, "gem01,1" raises OnUnityAdsFinish with
			// "gem01", while "gem01,0" raises nothing.
			string[] list = context.Split(',');

			string itemID = list[0];
			string finishi = list[1];

			if(finishi == "1")
			{
				if(OnUnityAdsFinish != null)
					OnUnityAdsFinish(itemID);
			}
		}
	}
    
    /// <summary>
    /// Passes the SDK's context string to listeners unchanged.
    /// </summary>
    public void getFacebookInfo(string context)
    {
        if (OnGetMyFacebookInfo != null)
            OnGetMyFacebookInfo(context);
    }

    public void AddFacebookFriendOk(string context)
    {
        if (OnInviteFacebookOk != null)
            OnInviteFacebookOk(context);
    }
}
