// Stand-in for UnityEngine's AndroidJavaObject, AndroidJavaClass and AndroidJavaProxy: calls are logged as "[java] Class.method(args)" and return defaults or stand-in objects; showRewardedVideo(true) plays a rewarded video (Stubs.RewardedVideo).
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string mClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            mClassName = className ?? "";
            if (!(this is AndroidJavaClass)) Log("new " + mClassName, args);
        }

        internal AndroidJavaObject(string className, bool quiet) { mClassName = className ?? ""; }

        static string Arg(object a) => a == null ? "null" : a is AndroidJavaObject j ? j.mClassName : a is bool b ? (b ? "true" : "false") : Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture);

        static void Log(string what, object[] args) => Debug.Log("[java] " + what + "(" + string.Join(", ", (args ?? new object[0]).Select(Arg)) + ")");
        static void LogField(string what, object[] val) => Debug.Log("[java] " + what + (val == null ? "" : " = " + Arg(val[0])));

        T Result<T>(string member)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(member, true);
            if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(member, true);
            return default(T);
        }

        public void Call(string methodName, params object[] args) => Log(mClassName + "." + methodName, args);
        public T Call<T>(string methodName, params object[] args) { Log(mClassName + "." + methodName, args); return Result<T>(methodName); }
        public void CallStatic(string methodName, params object[] args)
        {
            Log(mClassName + "." + methodName, args);
            // The game's helper shows a rewarded video: the device plays one (Stubs.RewardedVideo); false rewards nothing.
            if (methodName == "showRewardedVideo" && args.Length == 1 && true.Equals(args[0])) Stubs.RewardedVideo.Show();
        }
        public T CallStatic<T>(string methodName, params object[] args) { Log(mClassName + "." + methodName, args); return Result<T>(methodName); }
        public T Get<T>(string fieldName) { LogField(mClassName + "." + fieldName, null); return Result<T>(fieldName); }
        public void Set<T>(string fieldName, T val) => LogField(mClassName + "." + fieldName, new object[] { val });
        public T GetStatic<T>(string fieldName) { LogField(mClassName + "." + fieldName, null); return Result<T>(fieldName); }
        public void SetStatic<T>(string fieldName, T val) => LogField(mClassName + "." + fieldName, new object[] { val });
        /// <summary>
        /// Gives a zero pointer in this stub, unlike Unity, which returns the object's JNI
        /// reference.
        /// </summary>
        public IntPtr GetRawObject() => IntPtr.Zero;
        public IntPtr GetRawClass() => IntPtr.Zero;
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which releases the Java reference.
        /// </summary>
        public void Dispose() { }
        public override string ToString() => mClassName;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
        internal AndroidJavaClass(string className, bool quiet) : base(className, quiet) { }
    }

    public class AndroidJavaProxy
    {
        public readonly AndroidJavaClass javaInterface;
        public AndroidJavaProxy(string javaInterface) : this(new AndroidJavaClass(javaInterface, true)) { }
        public AndroidJavaProxy(AndroidJavaClass javaInterface) { this.javaInterface = javaInterface; }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            MethodInfo m = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null) throw new Exception("No such proxy method: " + javaInterface + "." + methodName);
            object r = m.Invoke(this, args);
            return r as AndroidJavaObject;
        }
        public virtual AndroidJavaObject Invoke(string methodName, AndroidJavaObject[] javaArgs) => Invoke(methodName, javaArgs?.Cast<object>().ToArray());
        public virtual bool equals(AndroidJavaObject obj) => false;
        public virtual int hashCode() => GetHashCode();
        public virtual string toString() => ToString() + " <c# proxy java object>";
    }
}
