/*
 * Anything whose progress the loading screen can show: an amount loaded out of a total, in the
 * unit the implementer chooses (bytes, files, objects).
 */
public interface IProgress
{
    float GetLoaded();
    float GetTotal();
}
