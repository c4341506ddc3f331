// Stand-in for UnityEngine.Application (settings come from Engine; levels load through the scene builders
// registered with Engine.RegisterScene) and the UnityEngine.SceneManagement namespace (imported only).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11
    }

    /// <summary>
    /// Unity also defines ReachableViaCarrierDataNetwork with value 1; this stub never reports it.
    /// </summary>
    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public enum ThreadPriority { Low = 0, Normal = 2 }

    public static class Application
    {
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(Engine.PersistentDataPath); return Engine.PersistentDataPath.Replace('\\', '/'); }
        }
        public static RuntimePlatform platform => Engine.Platform;
        /// <summary>
        /// Fixed to false here; Unity reports true when the player runs inside the editor.
        /// </summary>
        public static bool isEditor => false;
        public static NetworkReachability internetReachability => Engine.Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

        public static string loadedLevelName => Engine.s_LoadedLevelName;

        public static void LoadLevel(int index) => Engine.LoadLevel(index);
        public static void LoadLevel(string name) { int i = Engine.SceneIndex(name); if (i >= 0) Engine.LoadLevel(i); }
        public static AsyncOperation LoadLevelAsync(string name) => Engine.LoadLevelAsync(Engine.SceneIndex(name));

        /// <summary>No browser here: the URL is logged.</summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        internal static void ResetSettings()
        {
            targetFrameRate = -1; backgroundLoadingPriority = ThreadPriority.Normal;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    internal static class Namespace { }   // src only imports the namespace
}
