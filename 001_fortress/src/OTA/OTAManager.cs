using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using fortress;

namespace OTA
{
    public class OTAManager : MonoBehaviour
    {
        #region OTAField
        private const int defaultVersion = 1;
        /// <summary>
        /// Number of downloads allowed at once. Other requests wait in the coroutine until
        /// curWWWCount drops below this.
        /// </summary>
        private const int maxWWWCount = 1; //下载队列
        /// <summary>
        /// Seconds, counted in frame time, that a download may run before it is abandoned, unless
        /// notAllowTimeOut is set.
        /// </summary>
        private const float downloadTimeout = 60f;
        private static OTAManager _instance;

        public OTAManager() { }
        #endregion

        // Use this for initialization
        #region Init
        void Awake()
        {
            if (_instance)
            {
                throw new System.Exception("OTAManager has already been instantiated");
            }
            Debug.Log("OTAManager instantiated");
        }

        /// <summary>
        /// On first use, creates the manager on a new GameObject that survives scene loads, and
        /// subscribes OnRestart so that a restart releases every bundle.
        /// </summary>
        public static OTAManager Instance()
        {
            if (!_instance)
            {
                GameObject container = new GameObject("otaManagerGO");
                _instance = container.AddComponent<OTAManager>();
                DontDestroyOnLoad(container);
                RestartEventTrigger.RegisterEvent(OnRestart);
            }
            return _instance;
        }
        #endregion

        public static void OnRestart()
        {
            if (_instance != null)
                _instance.ReleaseAll();
        }

        /// <summary>
        /// A null argument keeps the current cdnUrl. Until a URL is set, GetBundleURL returns null
        /// and StartLoadOrDownloadAssetBundle starts nothing.
        /// </summary>
        public void Init(string cdnUrlIn = null)
        {
            if (cdnUrlIn != null)
                cdnUrl = cdnUrlIn;
        }

        #region CdnPath
        private static string defaultURL = "http://cdn.example/assets/OTA/201/";
        // ab要存放的cdn的目录
        public static string cdnUrl = null;
        #endregion

        #region BundleVersion
        //记录bundle版本的字典
        private static string prefPrefix = "OTA_";

        private static void SetBundleVersion(string name, int version)
        {
            // The version is saved in PlayerPrefs under "OTA_" plus the name as passed; for
            // example, "ui" is stored under "OTA_ui".
            PlayerPrefs.SetInt(prefPrefix + name, version);
        }

        public static int GetBundleVersion(string name)
        {
            // -1 means no version has been saved for this name.
            return PlayerPrefs.GetInt(prefPrefix + name, -1);
        }

        /// <summary>
        /// Latest versions are kept in memory only. They are set here and by CheckAndUpdateBundle,
        /// and reset to -1 on unload.
        /// </summary>
        public void SetBundleLatestVersion(string name, int version)
        {
            latestVersions[name] = version;
        }

        public int GetBundleLatestVersion(string name)
        {
            if (latestVersions.ContainsKey(name))
                return latestVersions[name];
            return -1;
        }

        public string GetBundleURL(string name)
        {
            if (cdnUrl == null)
                return null;
            return (cdnUrl + name);
        }

        private static string ProcessOTAName(string name)
        {
            // Loaded bundles are keyed by the trimmed, lower-cased name, so " UI_Main " and
            // "ui_main" find the same bundle.
            return name.Trim().ToLower();
        }

        private bool TryGetLoadedBundle(string name, out AssetBundle bundle)
        {
            return loadedBundles.TryGetValue(ProcessOTAName(name), out bundle);
        }

        private void AddLoadedBundle(string name, AssetBundle bundle)
        {
            name = ProcessOTAName(name);
            // An existing key gets the new bundle instead of throwing on Add.
            if (loadedBundles.ContainsKey(name))
            {
                loadedBundles[name] = bundle;
                return;
            }
            loadedBundles.Add(name, bundle);
        }

        private bool HaveBundleLoaded(string name)
        {
            return loadedBundles.ContainsKey(ProcessOTAName(name));
        }

        private void DelLoadedBundle(string name)
        {
            loadedBundles.Remove(ProcessOTAName(name));
        }

        public bool CheckBundleFile(string name)
        {
            if (HaveBundleLoaded(name))
                return true;
            return false;
        }

        /* This is old interface to keep the code be compilable */
        public AssetBundle GetAssetBundleByName(string name, IMsgHandler handle)
        {
            string apkPath = "jar:file://" + Application.dataPath + "!/assets/";
            string localPath = apkPath + name;
            AssetBundle bundle;
            if (TryGetLoadedBundle(name, out bundle))
                return bundle;

            // The handler goes to UIWinMgr immediately, before the load finishes, and is not
            // stored in loadHandles.
            if (handle != null)
                UIWinMgr.Instance().RegisterHandler(handle);
            StartLoadOrDownloadAssetBundle(name, -1);
            return null;
        }

        public AssetBundle GetAssetBundleOnly(string name)
        {
            AssetBundle bundle;
            if (TryGetLoadedBundle(name, out bundle))
                return bundle;

            return null;
        }

        public AssetBundle GetAssetBundle(string name, bool downloadMissingResource = false)
        {
            AssetBundle bundle;
            if (TryGetLoadedBundle(name, out bundle))
                return bundle;
            // Returns null while the bundle is loading, and nothing here tells the caller when it
            // is ready, so the caller must ask again.
            if (downloadMissingResource)
                StartLoadOrDownloadAssetBundle(name, -1);
            return null;
        }

        /// <summary>
        /// These maps are static, so entries last until an unload or ReleaseAll.
        /// </summary>
        private static Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();
        private static Dictionary<string, int> latestVersions = new Dictionary<string, int>();

        public AssetBundle GetAssetBundleWithHandle(string name, IMsgHandler handle)
        {
            AssetBundle bundle;
            if (TryGetLoadedBundle(name, out bundle))
                return bundle;

            // Only the first handler for a name is kept. Further calls while it is pending neither
            // replace it nor start another load, and a null handle starts nothing.
            if (!loadHandles.ContainsKey(name) && handle != null)
            {
                loadHandles.Add(name, handle);
                StartLoadOrDownloadAssetBundle(name, -1);
            }

            return null;
        }
        #endregion

        #region Coroutine
        private static int curWWWCount = 0;
        private static Dictionary<string, WWW> downloadingBundles = new Dictionary<string, WWW>();
        public IEnumerator LoadOrDownloadAssetBundle(string name, int version = -1, bool downloadOnly = false, bool notAllowTimeOut = false)
        {
            while (true)
            {
                // A bundle that is already loaded needs no download.
                if (HaveBundleLoaded(name))
                {
                    yield break;
                }

                //判断是否已经请求下载这个包了
                if (downloadingBundles.ContainsKey(name))
                {
                    // Another coroutine is fetching this name, so this one waits until that
                    // download ends instead of starting a second one. Yielding a float waits one
                    // frame.
                    while (downloadingBundles.ContainsKey(name))
                    {
                        yield return downloadingBundles[name].progress;
                    }
                    yield break;
                }


                if (curWWWCount >= maxWWWCount)
                {
                    // All slots are busy. This waits frame by frame, then loops back, because the
                    // bundle may have loaded or been claimed by another coroutine in the meantime.
                    while (curWWWCount >= maxWWWCount)
                        yield return null;
                }
                else
                {
                    if (HaveBundleLoaded(name))//此时可能资源已经下载到了
                    {
                        yield break;
                    }
                    break;
                }

            }

            // Takes the slot. It is given back after the wait loop, whether the download finished,
            // failed or timed out.
            curWWWCount++;
            string url = GetBundleURL(name);
            if (version == -1)
                version = GetBundleVersion(name);

            float curDownloadingTime = downloadTimeout;
            using (WWW www = WWW.LoadFromCacheOrDownload(url, version))
            {
                downloadingBundles.Add(name, www);
                while (!www.isDone)
                {
                    if (!notAllowTimeOut)
                    {
                        // Frame time is subtracted each frame, so 60 s is about 3600 frames at 60
                        // fps.
                        curDownloadingTime = curDownloadingTime - Time.deltaTime;
                    }                    
                    if (curDownloadingTime > 0)
                    {
                        yield return www.progress;
                    }
                    else
                    {
                        break;
                    }
                }
                curWWWCount--;
                downloadingBundles.Remove(name);
                // The outcome is checked in this order: an error is logged first, then an expired
                // timer is logged as a timeout, and only otherwise is the bundle read.
                if (www.error != null)
                {
                    Debug.Log("OTA " + name + "download failure:" + www.error);
                }
                else
                {
                    if (curDownloadingTime <= 0)
                    {
                        Debug.Log("OTA download timeout, name: " + name + ", version: " + version);
                    }
                    else
                    {
                        AssetBundle ab = RetrieveAssetBundle(www);
                        if (ab != null)
                        {
                            // With downloadOnly the bundle fills the cache and its version is
                            // saved, but it is not kept in loadedBundles, and the handler is still
                            // passed on.
                            if (!downloadOnly)
                                AddLoadedBundle(name, ab);
                            OnBundleLoaded(name, version);
                        }
                    }
                }
            }
            // When no bundle ended up in memory, the handler is dropped so that a later
            // GetAssetBundleWithHandle can register again and retry.
            if (!HaveBundleLoaded(name))
                loadHandles.Remove(name);
        }

        void OnBundleLoaded(string name, int version)
        {
            // The version is written only when it changed. Any pending handler is passed to
            // UIWinMgr and stays in loadHandles until unload or ReleaseAll.
            if (GetBundleVersion(name) != version)
            {
                SetBundleVersion(name, version);
            }

            IMsgHandler handle = null;
            if (loadHandles.TryGetValue(name, out handle))
            {
                if (handle != null)
                    UIWinMgr.Instance().RegisterHandler(handle);
            }
        }
        private AssetBundle RetrieveAssetBundle(WWW www)
        {
            try
            {
                // Reading assetBundle can throw. Any exception is logged and treated as no bundle.
                return www.assetBundle;
            }
            catch (System.Exception ex)
            {
                Debug.Log("Unable to retrieve AssetBundle from www: " + ex);
            }
            return null;
        }
        public void StartLoadOrDownloadAssetBundle(string name, int version = -1, bool downloadOnly = false, bool notAllowTimeOut = false)
        {
            if (cdnUrl == null) return;
            StartCoroutine(LoadOrDownloadAssetBundle(name, version, downloadOnly, notAllowTimeOut));
        }

        public void UnloadAssetBundle(string name, bool allObjects = false)
        {
            AssetBundle bundle;
            if (TryGetLoadedBundle(name, out bundle))
            {
                bundle.Unload(allObjects);
                bundle = null;
                DelLoadedBundle(name);

                // Both versions are reset to -1, so a later CheckAndUpdateBundle treats any
                // version of 0 or more as newer and downloads again.
                SetBundleLatestVersion(name, -1);
                SetBundleVersion(name, -1);
            }
            // The pending handler is removed even when no bundle was loaded.
            loadHandles.Remove(name);
        }

        public void CheckAndUpdateBundle(string name, int version)
        {
            // Downloads when the stored version is older or the bundle is not in memory. An older
            // version in memory is unloaded first, so the download replaces it.
            if ((GetBundleVersion(name) < version) || !HaveBundleLoaded(name))
            {
                // For example, with version 3 stored and loaded, a request for 4 unloads it,
                // records 4 as the latest and downloads version 4.
                if (HaveBundleLoaded(name))
                    UnloadAssetBundle(name);
                latestVersions[name] = version;
                StartCoroutine(LoadOrDownloadAssetBundle(name, version));
            }
        }
        #endregion

        private static Dictionary<string, IMsgHandler> loadHandles = new Dictionary<string, IMsgHandler>();


        /// <summary>
        /// Unloads every bundle together with its loaded objects, clears the maps, frees unused
        /// assets and stops this component's coroutines.
        /// </summary>
        public void ReleaseAll()
        {
            foreach (AssetBundle ab in loadedBundles.Values)
            {
                if (ab != null)
                    ab.Unload(true);
                else
                    Caching.CleanCache();
            }

            loadedBundles.Clear();
            loadHandles.Clear();

            Resources.UnloadUnusedAssets();

            downloadingBundles.Clear();
            StopAllCoroutines();

            // Stopped coroutines never give back their slots, so the count is reset by hand.
            curWWWCount = 0;
        }
    }
}
