/*
 * Stand-in for the engine's AudioListener: the ears in the scene that sounds are heard from.
 */

namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
    }
}
