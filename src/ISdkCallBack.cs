/*
 * The callbacks through which the platform's native SDK answers the game.
 */
public interface ISdkCallBack
{
    void LoginSuccess(string accoount, string token, string pid);
    void LoginOut(string loginoutStr);
    void OnDialogResult(string context, int btn_index);
}
