/*
 * Stand-in for the engine's ScriptableObject: the base of data assets that live outside scenes.
 */
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
