// Part of the stand-in for the Unity engine: the Android side (prints and records each call).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class AndroidJNI
    {
        public static int AttachCurrentThread() => 0;
    }

    public class AndroidJavaObject
    {
        internal readonly string className;

        internal AndroidJavaObject(string className) { this.className = className; }

        // Prints "[android] method(args)", records the line in Engine.AndroidCalls, then lets the
        // host answer through Engine.AndroidHandler.
        public void CallStatic(string methodName, params object[] args)
        {
            args = args ?? new object[0];
            List<string> shown = new List<string>();
            foreach (object a in args)
                shown.Add(a is byte[] b ? "byte[" + b.Length + "]" : (a == null ? "null" : a.ToString()));
            string line = "[android] " + methodName + "(" + string.Join(", ", shown) + ")";
            Console.Out.WriteLine(line);
            Engine.AndroidCalls.Add(line);
            Action<string, object[]> handler = Engine.AndroidHandler;
            if (handler != null) handler(methodName, args);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
