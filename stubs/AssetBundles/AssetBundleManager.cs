// Replacement for the asset-bundle manager: loads assets from the bundles that are loaded in the
// Unity stand-in and runs coroutines on a manager component of its own.
using System;
using System.Collections;
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleLoadAssetOperation
    {
        UnityEngine.Object m_Asset;

        public AssetBundleLoadAssetOperation(UnityEngine.Object asset)
        {
            m_Asset = asset;
        }

        /// <summary>
        /// The loaded asset, or null when the bundle has no asset of that name and type.
        /// </summary>
        public T GetAsset<T>() where T : UnityEngine.Object
        {
            return m_Asset as T;
        }
    }

    public class AssetBundleManager : MonoBehaviour
    {
        static AssetBundleManager s_Instance;

        public static new void StartCoroutine(IEnumerator routine)
        {
            if (s_Instance == null)
                s_Instance = new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
            ((MonoBehaviour)s_Instance).StartCoroutine(routine);
        }

        /// <summary>
        /// Loads the asset from the loaded bundle of that name and calls back with the operation; a
        /// bundle that is not loaded logs an error and calls nothing.
        /// </summary>
        public static IEnumerator CoroutineLoadAsset(string assetBundleName, string assetName, Type type, Action<AssetBundleLoadAssetOperation> callback)
        {
            foreach (AssetBundle bundle in AssetBundle.GetAllLoadedAssetBundles())
            {
                if (bundle.name == assetBundleName)
                {
                    callback(new AssetBundleLoadAssetOperation(bundle.LoadAsset(assetName, type)));
                    yield break;
                }
            }
            Debug.LogError("Asset bundle \"" + assetBundleName + "\" is not loaded");
        }
    }
}
