/*
 * Where a sound plays: in the scene, in 3D, or as an interface sound.
 */
public enum SoundType
{
    Scene,
    UI,
}
