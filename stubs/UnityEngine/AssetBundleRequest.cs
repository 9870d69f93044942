/*
 * Stand-in for the engine's AssetBundleRequest: the result of AssetBundle.LoadAsync.
 */
namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
