/*
 * Holds the platform configuration the game loader fetched: the current one, the one its time was
 * taken from, and the languages the platform supports.
 */
public class GameLoaderModel : Model
{
    public GameLoaderControl control;
    public PlatformInfo platform;
    public PlatformInfo last_platform;
    public string[] supported_langs;
}
