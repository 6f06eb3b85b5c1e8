// Part of the engine stand-in (UnityEngine): Java calls on Android, handed to a device stand-in
// that the host installs (AndroidDevice.Handler). Without one, every call answers default(T).
using System;

namespace UnityEngine
{
    public enum AndroidCallKind
    {
        /// <summary>A method call (Call/CallStatic).</summary>
        Call,
        /// <summary>A field read (GetStatic).</summary>
        Get,
    }

    /// <summary>One Java call, as the device stand-in sees it.</summary>
    public sealed partial class AndroidCall
    {
        /// <summary>The object called on (for a static call, the class object).</summary>
        public AndroidJavaObject Target { get; internal set; }
        public string ClassName { get; internal set; }
        /// <summary>The method or field name.</summary>
        public string Member { get; internal set; }
        public object[] Args { get; internal set; }
        /// <summary>The type the caller expects back (typeof(void) for none).</summary>
        public Type ReturnType { get; internal set; }
        public bool IsStatic { get; internal set; }
        public AndroidCallKind Kind { get; internal set; }
    }

    /// <summary>The hook the device stand-in installs.</summary>
    public static partial class AndroidDevice
    {
        /// <summary>Answers a Java call; null means none installed (calls return default values).</summary>
        public static Func<AndroidCall, object> Handler;

        internal static T Ask<T>(AndroidJavaObject target, string member, object[] args, bool isStatic, AndroidCallKind kind, Type returnType)
        {
            var h = Handler;
            if (h == null) return default(T);
            var r = h(new AndroidCall
            {
                Target = target,
                ClassName = target.ClassName,
                Member = member,
                Args = args ?? new object[0],
                ReturnType = returnType,
                IsStatic = isStatic,
                Kind = kind,
            });
            if (r == null) return default(T);
            if (r is T t) return t;
            return (T)Convert.ChangeType(r, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A Java object; the device stand-in gives them out (e.g. currentActivity).</summary>
    public partial class AndroidJavaObject
    {
        /// <summary>The Java class name.</summary>
        public string ClassName { get; }

        /// <summary>A Java object of that class as the device stand-in hands it out.</summary>
        public AndroidJavaObject(string className, params object[] args) { ClassName = className; }
    }

    /// <summary>A Java class: static calls and fields.</summary>
    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public void CallStatic(string methodName, params object[] args)
        {
            AndroidDevice.Ask<object>(this, methodName, args, true, AndroidCallKind.Call, typeof(void));
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return AndroidDevice.Ask<ReturnType>(this, methodName, args, true, AndroidCallKind.Call, typeof(ReturnType));
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return AndroidDevice.Ask<FieldType>(this, fieldName, null, true, AndroidCallKind.Get, typeof(FieldType));
        }
    }

    public static partial class AndroidJNI
    {
        public static int PushLocalFrame(int capacity) { return 0; }
        public static IntPtr PopLocalFrame(IntPtr ptr) { return IntPtr.Zero; }
    }
}
