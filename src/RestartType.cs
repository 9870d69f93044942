/*
 * What a restart of the game flow goes back to.
 */
public enum RestartType
{
    None,
    ChangeAccount,
    ChangeServer,
    ChangeChar,
    Reconnect,
}
