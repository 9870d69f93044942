/*
 * Stand-in for the rest of the engine's classes that the game code names: their declarations and
 * base classes. Their members are in the files named after each class.
 */
namespace UnityEngine
{
    public static partial class Profiler { }
    public partial class TouchScreenKeyboard { }
    public static partial class QualitySettings { }
    public partial class TextEditor { }
    public partial class GUIContent { }
    public static partial class GL { }
    public partial class Material : Object { }
    public partial class Camera : Behaviour { }
    public partial class Shader : Object { }
    public partial class Sprite : Object { }
    public partial class LightmapData { }
    public static partial class RenderSettings { }
    public static partial class LightmapSettings { }
    public static partial class StaticBatchingUtility { }
    public partial class Mesh : Object { }
    public partial class MeshFilter : Component { }
    public partial class Renderer : Component { }
    public partial class MeshRenderer : Renderer { }
    public partial class SkinnedMeshRenderer : Renderer { }
    public partial class RenderTexture : Texture { }
    public partial class Collider : Component { }
    public partial class MeshCollider : Collider { }
    public partial class Animation : Behaviour { }
    public partial class AnimationClip : Object { }
    public partial class AnimationState { }
    public partial class ParticleSystem : Component { }
    public partial class ParticleEmitter : Component { }
    public partial class AudioSource : Behaviour { }
    public partial class AudioListener : Behaviour { }
    public partial class AudioClip : Object { }
    public partial class Font : Object { }
    public static partial class GUI { }
    public partial class GUIStyle { }
    public partial class GUISkin : Object { }
    public partial struct CharacterInfo { }
    public partial class AndroidJavaObject { }
    public partial class AndroidJavaClass : AndroidJavaObject { }
    public static partial class Caching { }
    public partial class WWW { }
    public partial class WWWForm { }
    public static partial class Resources { }
    public partial class AssetBundle : Object { }
    public partial class AsyncOperation { }
    public partial class AssetBundleCreateRequest : AsyncOperation { }
    public partial class AssetBundleRequest : AsyncOperation { }
}
