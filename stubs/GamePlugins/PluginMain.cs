/*
 * Stand-in for the rest of the game, which the base loader downloads as GamePlugins.dll and
 * starts. Start logs the account and the server proxy the base loader holds, sends its reports to
 * the server's report address, leaves the login screens and shows the game's screen: a message with the game's change-server and
 * change-character buttons, which restart through the base loader, and on JP builds the button
 * that shows the account's transfer code. While the game runs it keeps its session with the
 * proxy, asking it every 2 seconds; when the proxy is lost, or answers that the account signed
 * in elsewhere, it shows the disconnect notice.
 */
using System.Collections;

namespace GamePlugins
{
    public class PluginMain : IGamePlugin
    {
        private readonly Task _session = new Task();
        private SimpleAlert _screen;

        public PluginMain()
        {
            BaseApp.RestartEvent += _session.Stop;
        }

        public void Start()
        {
            var m = BaseMM.base_loader.model;
            Log.LogGameState("GamePlugins started, account:{0}, server:{1}({2}), proxy:{3}:{4}",
                m.account_region.account, m.server_region.title, m.server_region.server_id, m.server_proxy.proxy_host, m.server_proxy.port);
            BaseMM.report.InitGameReport(m.server_region, m.server_proxy.pid);
            // The game's scene takes the place of the login screens.
            mygui2.MyPanel2.HideByLeaveScene();
            BaseMM.big_loading.HideBigLoading();
            _screen = new GameScreen
            {
                txt_desc = string.Format(Lang.GetString("game_started"), m.account_region.account, m.server_region.title),
                txt1 = Lang.GetString("game_change_server"),
                fn1 = () => BaseMM.base_loader.Restart(RestartType.ChangeServer),
                txt2 = Lang.GetString("game_change_char"),
                fn2 = () => BaseMM.base_loader.Restart(RestartType.ChangeChar),
                AutoHide = false,
                // The game's screen lies below the base's panels (the transfer code panel).
                depth = 1000,
            };
            if (BaseApp.IsJP)
            {
                _screen.txt3 = Lang.GetString("game_transfer_code");
                _screen.fn3 = BaseMM.login.ShowGetcodePanel;
            }
            _screen.Show();
            _session.Start(KeepSession(m.server_proxy));
        }

        private IEnumerator KeepSession(ServerInfoProxy proxy)
        {
            for (;;)
            {
                var loader = new WWWLoaderEx(string.Format("http://{0}:{1}/proxy?account={2}&token={3}",
                    proxy.proxy_host, proxy.port, proxy.account, proxy.token));
                while (!loader.IsDone)
                    yield return null;
                if (loader.HasError || loader.Text != "ok")
                {
                    _screen.Hide();
                    NetworkStatusPanel.ShowDisconnect(true, !loader.HasError);
                    yield break;
                }
                yield return 2000;
            }
        }
    }

    /// <summary>
    /// The game's screen is no dialog: the back key passes it by, on to the base's quit prompt.
    /// </summary>
    class GameScreen : SimpleAlert
    {
        public override bool OnPressBack()
        {
            return false;
        }
    }
}
