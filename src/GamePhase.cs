/*
 * The start-up steps reported as phases, lower-cased on the wire.
 */
public enum GamePhase
{
    None,
    Start_Base,
    Init_Share_Assets,
    Check_Lost_Res,
    Get_Server_List,
    Show_Enter_Panel,
    Login_Game_Server,
    Init_Private_Assets,
    Load_Plugin,
    Restart,
}
