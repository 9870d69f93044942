/*
 * The host game's module map: the game loader module, which holds the platform configuration.
 */
public static class MM
{
    public static GameLoaderControl game_loader = new GameLoaderControl();
}
