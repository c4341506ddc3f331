// Stand-in for the Flurry analytics plugin (namespace Analytics): nothing is sent anywhere. Flurry keeps
// every session start, event (with parameters), timed event begin/end and error in its public Records
// list, and prints each one with Debug.Log unless the log level is None.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Analytics
{
    public enum LogLevel { None, All }

    public interface IAnalytics
    {
        void SetLogLevel(LogLevel level);
        void StartSession(string iOSApiKey, string androidApiKey);
        void LogEvent(string eventName);
        void LogEvent(string eventName, IDictionary<string, string> parameters);
        void BeginLogEvent(string eventName, IDictionary<string, string> parameters);
        void EndLogEvent(string eventName, IDictionary<string, string> parameters);
        void LogError(string errorID, string message, Exception exception);
    }

    /// <summary>A MonoBehaviour created on first use on its own object that survives scene loads.</summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<T>();
                }
                return instance;
            }
        }
    }

    public class Flurry : MonoSingleton<Flurry>, IAnalytics
    {
        public class Record
        {
            public string Kind;   // "StartSession", "LogEvent", "BeginLogEvent", "EndLogEvent" or "LogError"
            public string Name;
            public Dictionary<string, string> Parameters;
            public override string ToString() => Kind + " " + Name + (Parameters == null || Parameters.Count == 0 ? ""
                : " {" + string.Join(", ", Parameters.Select(p => p.Key + "=" + p.Value)) + "}");
        }

        public readonly List<Record> Records = new List<Record>();
        LogLevel level = LogLevel.All;

        public void SetLogLevel(LogLevel level) { this.level = level; }

        public void StartSession(string iOSApiKey, string androidApiKey)
        {
            string key = Application.platform == RuntimePlatform.Android ? androidApiKey : iOSApiKey;
            Add("StartSession", "session", new Dictionary<string, string> { { "apiKey", key } });
        }

        public void LogEvent(string eventName) { Add("LogEvent", eventName, null); }
        public void LogEvent(string eventName, IDictionary<string, string> parameters) { Add("LogEvent", eventName, parameters); }
        public void BeginLogEvent(string eventName, IDictionary<string, string> parameters) { Add("BeginLogEvent", eventName, parameters); }
        public void EndLogEvent(string eventName, IDictionary<string, string> parameters) { Add("EndLogEvent", eventName, parameters); }

        public void LogError(string errorID, string message, Exception exception)
        {
            Dictionary<string, string> details = new Dictionary<string, string> { { "message", message } };
            if (exception != null) details["exception"] = exception.GetType().Name + ": " + exception.Message;
            Add("LogError", errorID, details);
        }

        void Add(string kind, string name, IDictionary<string, string> parameters)
        {
            Record record = new Record { Kind = kind, Name = name, Parameters = parameters == null ? null : new Dictionary<string, string>(parameters) };
            Records.Add(record);
            if (level != LogLevel.None) Debug.Log("[Flurry] " + record);
        }
    }
}
