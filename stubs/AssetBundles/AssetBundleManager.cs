// Stand-in for the AssetBundles manager: a remote level's bundle "downloads" over engine time (no network) and its level is then built by the host's level builder.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current { get { return null; } }
        public bool MoveNext() { return !IsDone(); }
        public void Reset() { }
        public abstract bool IsDone();
        public abstract float Progress();
    }

    public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
    {
        /// <summary>
        /// The manifest counts as loaded at once here, unlike the real manager, which is done only
        /// once the manifest bundle has downloaded.
        /// </summary>
        public override bool IsDone() { return true; }
        public override float Progress() { return 1f; }
    }

    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        private readonly string bundle;
        private readonly string level;
        private AsyncOperation operation;
        public AssetBundleLoadLevelOperation(string bundle, string level) { this.bundle = bundle; this.level = level; }
        public override bool IsDone()
        {
            if (operation == null && AssetBundleManager.IsDownloaded(bundle)) operation = Application.LoadLevelAsync(level);
            return operation != null && operation.isDone;
        }
        public override float Progress() { return operation == null ? AssetBundleManager.GetProgress(bundle) * 0.9f : operation.progress; }
    }

    public static class AssetBundleManager
    {
        /// <summary>Seconds a bundle takes to download, in engine time.</summary>
        public static float DownloadSeconds = 2f;
        private static readonly Dictionary<string, float> started = new Dictionary<string, float>();
        private static readonly HashSet<string> downloaded = new HashSet<string>();

        public static void SetSourceAssetBundleURL(string url) { }
        public static AssetBundleLoadManifestOperation Initialize() { return new AssetBundleLoadManifestOperation(); }

        public static bool IsDownloaded(string bundle)
        {
            if (!downloaded.Contains(bundle) && started.TryGetValue(bundle, out float t) && Time.time - t >= DownloadSeconds)
            {
                started.Remove(bundle);
                downloaded.Add(bundle);
            }
            return downloaded.Contains(bundle);
        }

        public static void LoadAssetBundle(string bundle, bool isLoadingAssetBundleManifest)
        {
            if (!downloaded.Contains(bundle) && !started.ContainsKey(bundle)) started[bundle] = Time.time;
        }

        /// <summary>Download progress from 0 to 1, or -1 when the bundle is not downloading.</summary>
        public static float GetProgress(string bundle)
        {
            if (IsDownloaded(bundle) || !started.TryGetValue(bundle, out float t)) return -1f;
            return Mathf.Clamp01((Time.time - t) / DownloadSeconds);
        }

        /// <summary>
        /// isAdditive is ignored: the level always replaces the open one, whereas the real manager
        /// loads it additively when asked.
        /// </summary>
        public static AssetBundleLoadOperation LoadLevelAsync(string bundle, string level, bool isAdditive)
        {
            LoadAssetBundle(bundle, false);
            return new AssetBundleLoadLevelOperation(bundle, level);
        }

        /// <summary>Forgets every download (a new install of the game).</summary>
        public static void Reset() { started.Clear(); downloaded.Clear(); }
    }
}
