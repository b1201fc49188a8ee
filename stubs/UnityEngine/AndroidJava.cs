// Part of the stand-in of the Unity engine (the Android Java bridge), not the engine itself.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// No device: every Java call is printed as "[java] ..." to standard output and answered with a
    /// plain result (a new AndroidJavaObject where an object is asked for, else the default).
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            Print("new " + className + "(" + Format(args) + ")");
        }

        internal AndroidJavaObject(string className, bool quiet) { m_ClassName = className; }

        internal static void Print(string line) => Console.WriteLine("[java] " + line);

        internal static string Format(object[] args) =>
            args == null ? "" : string.Join(", ", args.Select(a => a switch
            {
                null => "null",
                string s => "\"" + s + "\"",
                AndroidJavaObject o => o.m_ClassName,
                _ => a.ToString(),
            }));

        internal static T Answer<T>(string what)
        {
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
                return (T)(object)new AndroidJavaObject(what, true);
            if (typeof(T) == typeof(string)) return (T)(object)"";
            return default;
        }

        public void Call(string methodName, params object[] args) => Print(m_ClassName + "." + methodName + "(" + Format(args) + ")");

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return Answer<T>(m_ClassName + "." + methodName);
        }

        public void CallStatic(string methodName, params object[] args) => Print(m_ClassName + "." + methodName + "(" + Format(args) + ")");

        public T CallStatic<T>(string methodName, params object[] args)
        {
            CallStatic(methodName, args);
            return Answer<T>(m_ClassName + "." + methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            Print("get " + m_ClassName + "." + fieldName);
            return Answer<T>(m_ClassName + "." + fieldName);
        }

        public void SetStatic<T>(string fieldName, T val) => Print("set " + m_ClassName + "." + fieldName + " = " + Format(new object[] { val }));

        /// <summary>
        /// Dispose does nothing in this stub, while Unity's releases the Java object reference that
        /// the wrapper holds.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// Nothing is looked up here, so any class name works, while Unity resolves the class
        /// through JNI and throws if it is not found.
        /// </summary>
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}
