/*
 * Stand-in for the rest of UnityEngine that src/ calls (not the Unity engine; see README):
 * Application, Debug, Time, TextEditor, WWW, WaitForSeconds, Animator and the Header and
 * HideInInspector attributes. The player sets what the engine would set on a phone.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isEditor { get; internal set; } = true;
        public static string streamingAssetsPath { get; internal set; }
        public static string persistentDataPath { get; internal set; }
        public static string dataPath { get; internal set; }
        public static int targetFrameRate { get; set; } = -1;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class Time
    {
        /// <summary>One frame of the simulated clock: 1 / targetFrameRate where that is set.</summary>
        public static float deltaTime
        {
            get { return Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : Host.DefaultDeltaTime; }
        }

        public static float realtimeSinceStartup { get { return Host.clock; } }
    }

    public class TextEditor
    {
        public string text = "";
        bool allSelected;

        public void SelectAll() { allSelected = true; }

        /// <summary>Puts the selected text on the clipboard.</summary>
        public void Copy()
        {
            if (allSelected) Host.clipboard = text;
        }
    }

    /// <summary>Reads a jar:file://APK!/ENTRY address out of the zip archive APK at once.</summary>
    public class WWW
    {
        public bool isDone { get; private set; }
        public byte[] bytes { get; private set; }

        public WWW(string url)
        {
            bytes = new byte[0];
            isDone = true;
            const string scheme = "jar:file://";
            int bang = url.IndexOf("!/", StringComparison.Ordinal);
            if (!url.StartsWith(scheme, StringComparison.Ordinal) || bang < 0) return;
            string archive = url.Substring(scheme.Length, bang - scheme.Length);
            if (!File.Exists(archive)) return;
            using (ZipArchive zip = ZipFile.OpenRead(archive))
            {
                ZipArchiveEntry entry = zip.GetEntry(url.Substring(bang + 2));
                if (entry == null) return;
                var data = new MemoryStream();
                using (Stream s = entry.Open()) s.CopyTo(data);
                bytes = data.ToArray();
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Keeps the state last played, for the player to show.</summary>
    public class Animator : Component
    {
        internal string state;
        public void Play(string stateName) { state = stateName; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspectorAttribute : Attribute { }
}
