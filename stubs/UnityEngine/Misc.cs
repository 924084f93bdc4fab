// Part of the stand-in for the Unity engine: Debug, Resources, SceneManager and the UnityEngine.UI namespace.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message == null ? "Null" : message.ToString());
    }

    public static class Resources
    {
        // The prefab the host registered under that path (Engine.RegisterPrefab), if it is of that type.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null || !Engine.prefabs.TryGetValue(path, out GameObject prefab)) return null;
            return systemTypeInstance == null || systemTypeInstance.IsInstanceOfType(prefab) ? prefab : null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The frame loop loads it at the start of the next frame.
        public static void LoadScene(int sceneBuildIndex) { Engine.pendingScene = sceneBuildIndex; }
    }
}

namespace UnityEngine.UI
{
    // The game only says "using UnityEngine.UI;"; this keeps the namespace in existence.
    internal static class Placeholder { }
}
