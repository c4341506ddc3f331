// Stand-in for UnityEngine.Application (settings come from Engine; levels load through the scene builders
// registered with Engine.RegisterScene) and UnityEngine.SceneManagement.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Application
    {
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(Engine.PersistentDataPath); return Engine.PersistentDataPath.Replace('\\', '/'); }
        }
        public static RuntimePlatform platform => Engine.Platform;
        public static bool isEditor => false;
        public static NetworkReachability internetReachability => Engine.Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static bool runInBackground { get; set; }

        public static int loadedLevel => Engine.s_LoadedLevel;
        public static string loadedLevelName => Engine.s_LoadedLevelName;

        public static void LoadLevel(int index) => Engine.LoadLevel(index);
        public static void LoadLevel(string name) { int i = Engine.SceneIndex(name); if (i >= 0) Engine.LoadLevel(i); }
        public static AsyncOperation LoadLevelAsync(int index) => Engine.LoadLevelAsync(index);
        public static AsyncOperation LoadLevelAsync(string name) => Engine.LoadLevelAsync(Engine.SceneIndex(name));

        /// <summary>No browser here: the URL is logged.</summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        /// <summary>Sends OnApplicationQuit, saves PlayerPrefs and sets Engine.QuitRequested.</summary>
        public static void Quit() => Engine.Quit();

        internal static void ResetSettings()
        {
            targetFrameRate = -1; backgroundLoadingPriority = ThreadPriority.Normal; runInBackground = false;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int m_Index;
        public int buildIndex => m_Index;
        public string name => m_Index >= 0 && m_Index < Engine.SceneNames.Count ? Engine.SceneNames[m_Index] : "";
        public bool isLoaded => m_Index >= 0 && m_Index == Engine.s_LoadedLevel;
        public bool IsValid() => m_Index >= 0;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { m_Index = Engine.s_LoadedLevel };
        public static void LoadScene(int index) => Engine.LoadLevel(index);
        public static void LoadScene(string name) => Application.LoadLevel(name);
        public static AsyncOperation LoadSceneAsync(int index) => Engine.LoadLevelAsync(index);
        public static AsyncOperation LoadSceneAsync(string name) => Application.LoadLevelAsync(name);
    }
}
