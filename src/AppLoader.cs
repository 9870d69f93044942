/*
 * The host loader's state: the local filelist versions, the remote ones of the shared directory,
 * and the retry prompt shown when loading fails. The prompt uses the built-in alert, so it works
 * before any shared resource is there.
 */
using System;

public static class AppLoader
{
    public static LocalIniFile local_version_info = new LocalIniFile();
    public static RemoteIniFile remote_version_info1;

    /// <summary>
    /// The error itself is already on the loading screen; this asks to retry, clears the error
    /// line and runs next.
    /// </summary>
    public static void ShowLoadError(Action next)
    {
        SimpleAlert.Show(LocalLang.GetLang("network_error"), LocalLang.GetLang("btn_retry"), () =>
        {
            BaseMM.big_loading.SetErrorTitle(null);
            next();
        });
    }
}
