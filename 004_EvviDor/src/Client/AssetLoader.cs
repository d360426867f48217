/*
 * Runs in the start scene. It fetches a JSON version list from versionUrl, then loads the config,
 * UI, sound and main asset bundles one after another and hands each to its static consumer:
 * ConfigObject.configBundle or the AssetCache bundle fields. Once all four are in place it loads
 * nextScene. With local set, the bundles come from StreamingAssets/folder/platform and the
 * versions are ignored; otherwise they are downloaded from uri/folder/platform through Unity's
 * versioned bundle cache. Any failure logs an error and restarts the whole chain at CheckVersion
 * after a delay: 5 seconds for the version request and 10 for a bundle.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using EvviDor.Shared.Component;
using EvviDor.Shared.Config;
using EvviDor.Shared.Tool;

namespace EvviDor.Client
{
    /// <summary>
    /// 用于在开始场景中，检测更新
    /// </summary>
    public class AssetLoader : Singleton<AssetLoader>
    {
        public string versionUrl;

        public AssetInfo configAsset;
        public AssetInfo uiAsset;
        public AssetInfo soundAsset;
        public AssetInfo mainAsset;

        public bool local = true;
        public string uri = "http://";
        public string nextScene = "Battle";
        public string folder = "AssetBundles";

        [Serializable]
        public class AssetInfo
        {
            public string name;
            [NonSerialized]
            public AssetBundle assetBundle;

            /// <summary>
            /// Uses UnityEngine.Object's bool conversion, so this is false while no bundle has been
            /// loaded and again after the bundle is unloaded or destroyed.
            /// </summary>
            public bool Loaded()
            {
                return assetBundle;
            }
        }

        [Serializable]
        public class Versions
        {
            /// <summary>
            /// The field names must match the keys in the version JSON, since JsonUtility maps by
            /// name; a missing key leaves its version at 0.
            /// </summary>
            public uint configVersion;
            public uint uiVersion;
            public uint soundVersion;
            public uint mainVersion;
        }

        /// <summary>
        /// Gives the platform subfolder under folder. The Windows editor and the Windows player
        /// share Windows, and any other platform returns null.
        /// </summary>
        public static string BuildTargetName(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";

                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    return "Windows";

                case RuntimePlatform.IPhonePlayer:
                    return "IOS";

                case RuntimePlatform.LinuxPlayer:
                    return "Linux";
            }
            return null;
        }

        private void Start()
        {
            CheckVersion();
        }

        private void CheckVersion()
        {
            var request = UnityWebRequest.Get(versionUrl);
            // Nothing waits here; the completed callback carries the work on.
            request.SendWebRequest().completed += OnVersionCompleted;
        }

        private void OnVersionCompleted(AsyncOperation asyncOperation)
        {
            var asyncOp = (UnityWebRequestAsyncOperation)asyncOperation;
            var www = asyncOp.webRequest;
            if (www.isHttpError || www.isNetworkError)
            {
                Debug.LogError("[Version]network error:" + www.error);
                // Invoke finds CheckVersion by its name string, so renaming the method silently
                // stops the retry.
                Invoke("CheckVersion", 5f);
                return;
            }

            var versions = JsonUtility.FromJson<Versions>(www.downloadHandler.text);
            StartCoroutine(GetAssetBundleOfVersion(versions));
        }

        /// <summary>
        /// Order matters: the config bundle is set first and the scene switch comes last, so
        /// nextScene starts only with all four bundles assigned. A retry re-enters at CheckVersion
        /// and loads every bundle again, including those already loaded.
        /// </summary>
        private IEnumerator GetAssetBundleOfVersion(Versions versions)
        {
            yield return StartCoroutine(LoadAssetBundles(configAsset, versions.configVersion));
            if (!configAsset.Loaded())
            {
                Debug.LogError("Load ConfigAsset Error");
                Invoke("CheckVersion", 10f);
                yield break;
            }
            ConfigObject.configBundle = configAsset.assetBundle;
            yield return StartCoroutine(LoadAssetBundles(uiAsset, versions.uiVersion));
            if (!uiAsset.Loaded())
            {
                Debug.LogError("Load UIAsset Error");
                Invoke("CheckVersion", 10f);
                yield break;
            }
            AssetCache.uiBundle = uiAsset.assetBundle;
            yield return StartCoroutine(LoadAssetBundles(soundAsset, versions.soundVersion));
            if (!soundAsset.Loaded())
            {
                Debug.LogError("Load SoundAsset Error");
                Invoke("CheckVersion", 10f);
                yield break;
            }
            AssetCache.soundBundle = soundAsset.assetBundle;
            yield return StartCoroutine(LoadAssetBundles(mainAsset, versions.mainVersion));
            if (!mainAsset.Loaded())
            {
                Debug.LogError("Load MainAsset Error");
                Invoke("CheckVersion", 10f);
                yield break;
            }
            AssetCache.mainBundle = mainAsset.assetBundle;
            SceneManager.LoadScene(nextScene);
        }

        private IEnumerator LoadAssetBundles(AssetInfo info, uint version)
        {
            if (local)
            {
                // For example, with folder AssetBundles on Android and a bundle named ui, this
                // gives <streamingAssetsPath>/AssetBundles/Android/ui. LoadFromFile returns null
                // for a file it cannot load, which Loaded then reports.
                var assetPath = Path.Combine(folder, BuildTargetName(Application.platform));
                var streamingAssetsPath = Path.Combine(Application.streamingAssetsPath, assetPath);
                var bundlePath = Path.Combine(streamingAssetsPath, info.name);
                var bundle = AssetBundle.LoadFromFile(bundlePath);
                info.assetBundle = bundle;
            }
            else
            {
                var buildTarget = BuildTargetName(Application.platform);
                var url = string.Format("{0}/{1}/{2}/{3}", uri, folder, buildTarget, info.name);
                // Given a version, UnityWebRequest.GetAssetBundle reuses the cached bundle when
                // that version is already cached and downloads it otherwise; a crc of 0 skips the
                // CRC check. The using block disposes the request once GetContent has run.
                using (var request = UnityWebRequest.GetAssetBundle(url, version, 0))
                {
                    yield return request.SendWebRequest();
                    // On either failure, assetBundle keeps its previous value, so the caller's
                    // Loaded check decides whether to retry.
                    if (request.isNetworkError || request.isHttpError)
                    {
                        Debug.LogError("[ABLoder]network error:" + request.error);
                        yield break;
                    }
                    var bundle = DownloadHandlerAssetBundle.GetContent(request);
                    if (bundle == null)
                    {
                        Debug.LogError("[ABLoder]bundle not found: version" + version);
                        yield break;
                    }
                    info.assetBundle = bundle;
                }
            }
        }
    }
}
