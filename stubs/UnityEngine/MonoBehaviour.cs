/*
 * Stand-in for the engine's MonoBehaviour: the base of script components. The player loop calls
 * their Start, Update, LateUpdate and OnGUI messages each frame.
 */
namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
    }
}
