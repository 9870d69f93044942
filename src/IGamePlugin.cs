/*
 * The entry of the game plugin, the separately loaded assembly that holds the game itself.
 */
public interface IGamePlugin
{
    void Start();
}
