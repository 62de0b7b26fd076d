// Stand-in for UnityEngine.Debug (one line per message on standard output, plus a Logged event) and LayerMask.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();

        public static event Action<string> Logged;

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        static void Write(string line)
        {
            Action<string> h;
            lock (s_Lock)
            {
                Console.Out.WriteLine(line);
                h = Logged;
            }
            if (h != null) h(line);
        }

        public static void Log(object message) { Write(Text(message)); }
        /// <summary>
        /// Context is ignored here; Unity uses it to point the editor at that object.
        /// </summary>
        public static void Log(object message, Object context) { Write(Text(message)); }
        public static void LogFormat(string format, params object[] args) { Write(string.Format(format, args)); }
        /// <summary>
        /// The level shows as a text prefix here; Unity records it as a log type.
        /// </summary>
        public static void LogWarning(object message) { Write("[Warning] " + Text(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Write("[Error] " + Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            if (exception == null) return;
            Write("[Exception] " + exception.ToString().Replace("\r", "").Replace("\n", " | "));
        }

        public static void LogException(Exception exception, Object context) { LogException(exception); }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Layer names are fixed here; in Unity, user layers come from project settings.
        /// </summary>
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "3D" };

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(s_Names, layerName);
        }

        public static string LayerToName(int layer) { return layer >= 0 && layer < s_Names.Length ? s_Names[layer] : ""; }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }
}
