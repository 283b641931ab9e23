// Stand-in for the Unity engine (UnityEngine.AssetBundle, AssetBundleCreateRequest): a bundle made from
// bytes in memory holds those bytes; nothing in the scripts loads assets out of it.
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal byte[] bytes;

        /// <summary>Starts the load; the request is done by the time a coroutine yielding it resumes.</summary>
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) =>
            new AssetBundleCreateRequest { assetBundle = new AssetBundle { bytes = binary } };
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
        public override bool isDone => true;
    }
}
