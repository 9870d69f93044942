/*
 * Stand-in for the engine's AssetBundleCreateRequest: the result of AssetBundle.CreateFromMemory.
 */
namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }
}
