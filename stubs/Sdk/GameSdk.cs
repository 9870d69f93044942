/*
 * Stand-in for the bridge to the platform's native SDK (App.sdk): sign-in, account transfer,
 * clipboard, network type and packaged files. It answers from the settings file sdk_config.txt
 * under the streaming assets ("key=value" lines) and from each request, through the same
 * ISdkCallBack the native SDK calls, one frame later as a device would. By default it reports
 * unsupported, so login runs through the in-game panel; "supported=1" turns it on.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GameSdk
{
    private readonly Dictionary<string, string> _settings;
    private ISdkCallBack _cb;

    public GameSdk()
    {
        var path = Path.Combine(Application.streamingAssetsPath, "sdk_config.txt");
        _settings = TextParser.ParseIni(File.Exists(path) ? File.ReadAllText(path) : "", null, '=', false);
    }

    private string Setting(string key, string dft)
    {
        string v;
        return _settings.TryGetValue(key, out v) ? v : dft;
    }

    public bool IsSupported { get { return Setting("supported", "0") == "1"; } }

    public NetType GetNetType()
    {
        return Setting("net_type", "WIFI") == "WIFI" ? NetType.WIFI : NetType.Mobile;
    }

    public void SetModelCallback(ISdkCallBack cb)
    {
        _cb = cb;
    }

    /// <summary>
    /// Signs in the account named in the settings.
    /// </summary>
    public void Login()
    {
        var account = Setting("account", "sdk_user");
        Log.LogInfo("GameSdk.Login, account:{0}", account);
        Answer(() => _cb.LoginSuccess(account, Setting("token", ""), Setting("pid", account)));
    }

    public void ReLogin()
    {
        Login();
    }

    public void InitServerId(string server_id)
    {
        Log.LogInfo("GameSdk.InitServerId, server_id:{0}", server_id);
    }

    /// <summary>
    /// The SDK's own quit dialog; the stand-in takes it as confirmed.
    /// </summary>
    public void Quit(string msg, string btn_cancel, string btn_ok)
    {
        Log.LogInfo("GameSdk.Quit, msg:{0}", msg);
        Application.Quit();
    }

    public void CallSDKFunc(string func, params object[] args)
    {
        Log.LogInfo("GameSdk.CallSDKFunc, func:{0}, args:{1}", func, string.Join(",", args));
        switch (func)
        {
            case "autologin":
                Login();
                break;
            case "copyToClipboard":
                GUIUtility.systemCopyBuffer = (string)args[0];
                break;
            case "getUserCode":
            {
                // The transfer code comes as a picture the game shows; the stand-in writes a blank one.
                var name = "usercode.png";
                File.WriteAllBytes(Path.Combine(Application.persistentDataPath, name), BlankPng);
                Answer(() => _cb.OnDialogResult(name, SDKControl.GetUsercodeOK_index));
                break;
            }
            case "getInheritPwd":
            {
                var pwd = InheritPassword((string)args[0]);
                Answer(() => _cb.OnDialogResult(pwd, SDKControl.GetInheritPwdOK_index));
                break;
            }
            case "setInheritByPwd":
            {
                // The account behind a transfer code signs in when the password fits the code.
                var code = (string)args[0];
                if (InheritPassword(code) == (string)args[1])
                    Answer(() => _cb.LoginSuccess(code, "", code));
                else
                    Log.LogInfo("GameSdk.setInheritByPwd, wrong password, code:{0}", code);
                break;
            }
        }
    }

    public string CallSDKFuncString(string func, params object[] args)
    {
        return Setting(func, "");
    }

    /// <summary>
    /// Whether a packaged file exists, below the streaming assets.
    /// </summary>
    public bool CallSDKFuncBool(string func, params object[] args)
    {
        return func == "IsAssertExit" && File.Exists(Path.Combine(Application.streamingAssetsPath, (string)args[0]));
    }

    public byte[] getBytes(string fname)
    {
        var path = Path.Combine(Application.streamingAssetsPath, fname);
        return File.Exists(path) ? File.ReadAllBytes(path) : null;
    }

    private static string InheritPassword(string code)
    {
        uint h = 17;
        foreach (var c in code) h = h * 31 + c;
        return (h % 1000000).ToString("D6");
    }

    private static void Answer(System.Action fn)
    {
        Task.Run(AnswerNextFrame(fn));
    }

    private static IEnumerator AnswerNextFrame(System.Action fn)
    {
        yield return null;
        fn();
    }

    private static readonly byte[] BlankPng = {
        0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 0x0D, 0x49, 0x48, 0x44, 0x52,
        0, 0, 0, 1, 0, 0, 0, 1, 8, 6, 0, 0, 0, 0x1F, 0x15, 0xC4, 0x89, 0, 0, 0, 0x0A, 0x49, 0x44,
        0x41, 0x54, 0x78, 0x9C, 0x63, 0, 1, 0, 0, 5, 0, 1, 0x0D, 0x0A, 0x2D, 0xB4, 0, 0, 0, 0,
        0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82 };
}
