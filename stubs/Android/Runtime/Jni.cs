// Stand-in for JNI and the Java VM behind it, as Xamarin.Android shows them to .NET (Android.Runtime's JNIEnv,
// Java.Lang.Object, the binding attributes). There is no JVM here: a Java object is a plain .NET object held in
// a handle table (IntPtr <-> object), and the Java classes are the .NET types marked [JavaClass] in this
// assembly (the card-scanning library's classes in JavaSide.cs). A class is found by its JNI name, and a field,
// method or constructor by name AND JNI signature; a miss throws NoClassDefFoundError, NoSuchFieldError or
// NoSuchMethodError, as the VM would. Only what 005_ZalteLor's binding and 003's classes use is here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    /// <summary>Who releases a handle given to a wrapper: the caller (DoNotTransfer), or the wrapper.</summary>
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    /// <summary>The Java name (and JNI signature, connector) a binding type or member stands for.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property
        | AttributeTargets.Constructor | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    /// <summary>A JNI jvalue: one argument of a Call*Method or NewObject, read as the method's signature says.</summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct JValue
    {
        [FieldOffset(0)] internal bool z;
        [FieldOffset(0)] internal int i;
        [FieldOffset(0)] internal long j;
        [FieldOffset(0)] internal double d;
        [FieldOffset(0)] internal IntPtr l;

        public JValue(bool value) : this() { z = value; }
        public JValue(int value) : this() { i = value; }
        public JValue(long value) : this() { j = value; }
        public JValue(double value) : this() { d = value; }
        public JValue(IntPtr value) : this() { l = value; }
        public JValue(IJavaObject value) : this() { l = value == null ? IntPtr.Zero : value.Handle; }
    }

    /// <summary>
    /// The JNI calls. Handles index one table: FindClass and NewGlobalRef give global references; Get*ObjectField,
    /// CallObjectMethod, NewObject, NewString and GetObjectClass give local ones. Both live until deleted, and
    /// using a deleted or unknown handle throws (real JNI would abort).
    /// </summary>
    public static class JNIEnv
    {
        static readonly object gate = new object();
        static readonly Dictionary<IntPtr, object> refs = new Dictionary<IntPtr, object>();
        static readonly Dictionary<MemberInfo, IntPtr> ids = new Dictionary<MemberInfo, IntPtr>();
        static Dictionary<string, Type> classes;
        static long next = 0x10000;
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy;

        /// <summary>A field or method ID. Kind: the field's type or the method's return type (I, Z, V, L, [ ...).</summary>
        sealed class Member
        {
            public MemberInfo Info;
            public string Name, Sig;
            public bool Static;
            public char Kind;
        }

        internal static bool TryGetClass(string name, out Type type)
        {
            lock (gate)
            {
                if (classes == null)
                {
                    classes = new Dictionary<string, Type> { ["java/lang/Object"] = typeof(object), ["java/lang/String"] = typeof(string), ["java/lang/Enum"] = typeof(Enum) };
                    foreach (Type t in typeof(JNIEnv).Assembly.GetTypes())
                        if (t.GetCustomAttribute<JavaSide.JavaClassAttribute>(false) is JavaSide.JavaClassAttribute a)
                            classes[a.Name] = t;
                }
                return classes.TryGetValue(name, out type);
            }
        }

        /// <summary>The JNI name of a class ("io/card/payment/ui/Appearance"); a type Java has no name for keeps its .NET name.</summary>
        internal static string JavaName(Type t)
        {
            if (t.GetCustomAttribute<JavaSide.JavaClassAttribute>(false) is JavaSide.JavaClassAttribute c)
                return c.Name;
            if (t.GetCustomAttribute<RegisterAttribute>(false) is RegisterAttribute r)
                return r.Name;
            return t == typeof(string) ? "java/lang/String" : t.FullName;
        }

        /// <summary>Java's toString() of a Java-side object: its own if it has one, else class name and identity.</summary>
        internal static string JavaToString(object o) =>
            o.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object) ? o.ToString()
                : JavaName(o.GetType()).Replace('/', '.') + "@" + RuntimeHelpers.GetHashCode(o).ToString("x");

        // ---- references ----

        internal static IntPtr NewRef(object value)
        {
            if (value == null)
                return IntPtr.Zero;
            lock (gate)
            {
                var handle = new IntPtr(next += 4);
                refs[handle] = value;
                return handle;
            }
        }

        internal static object Target(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return null;
            lock (gate)
                if (refs.TryGetValue(handle, out object value))
                    return value;
            throw new ArgumentException($"JNI: 0x{handle:x} is not a live reference (never made, or deleted)");
        }

        static void DeleteRef(IntPtr handle)
        {
            lock (gate)
                if (handle != IntPtr.Zero && !(refs.TryGetValue(handle, out object value) && !(value is Member) && refs.Remove(handle)))
                    throw new ArgumentException($"JNI: 0x{handle:x} is not a live reference; deleted twice?");
        }

        internal static void Release(IntPtr handle, JniHandleOwnership transfer)
        {
            if (transfer != JniHandleOwnership.DoNotTransfer)
                DeleteRef(handle);
        }

        public static IntPtr NewGlobalRef(IntPtr jobject) => NewRef(Target(jobject));
        public static void DeleteGlobalRef(IntPtr jobject) => DeleteRef(jobject);
        public static void DeleteLocalRef(IntPtr jobject) => DeleteRef(jobject);

        // ---- classes ----

        public static IntPtr FindClass(string classname) =>
            TryGetClass(classname, out Type type) ? NewRef(type) : throw new Java.Lang.NoClassDefFoundError(classname);

        /// <summary>Finds the class once and keeps the global reference in the caller's cache.</summary>
        public static IntPtr FindClass(string classname, ref IntPtr cachedJniClassHandle)
        {
            if (cachedJniClassHandle == IntPtr.Zero)
                cachedJniClassHandle = FindClass(classname);
            return cachedJniClassHandle;
        }

        static Type ClassOf(IntPtr jclass) => Target(jclass) as Type ?? throw new ArgumentException($"JNI: 0x{jclass:x} is not a class");

        public static IntPtr GetObjectClass(IntPtr jobject) => NewRef(Target(jobject)?.GetType() ?? throw new ArgumentNullException(nameof(jobject)));

        public static bool IsInstanceOf(IntPtr jobject, IntPtr jclass) => Target(jobject) is object o ? ClassOf(jclass).IsInstanceOfType(o) : true;

        public static string GetClassNameFromInstance(IntPtr jobject) => JavaName(Target(jobject).GetType()).Replace('/', '.');

        // ---- field and method IDs ----

        public static IntPtr GetStaticFieldID(IntPtr jclass, string name, string sig) => MemberID(jclass, name, sig, true, true);
        public static IntPtr GetStaticMethodID(IntPtr jclass, string name, string sig) => MemberID(jclass, name, sig, true, false);
        /// <summary>An instance method, or a constructor by the name "&lt;init&gt;".</summary>
        public static IntPtr GetMethodID(IntPtr jclass, string name, string sig) => MemberID(jclass, name, sig, false, false);

        static MemberInfo FindMember(Type cls, string name, string sig, bool isStatic, bool field)
        {
            IEnumerable<MemberInfo> found = field ? cls.GetMember(name, MemberTypes.Field, All)
                : name == "<init>" ? cls.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                : cls.GetMember(name, MemberTypes.Method, All).Concat(cls.GetInterfaces().SelectMany(i => i.GetMember(name, MemberTypes.Method, All)));
            return found.FirstOrDefault(m => m.GetCustomAttribute<JavaSide.JavaMemberAttribute>()?.Signature == sig
                && (m is FieldInfo f ? f.IsStatic : ((MethodBase)m).IsStatic) == isStatic);
        }

        static IntPtr MemberID(IntPtr jclass, string name, string sig, bool isStatic, bool field)
        {
            Type cls = ClassOf(jclass);
            MemberInfo m = FindMember(cls, name, sig, isStatic, field);
            string missing = $"no {(isStatic ? "static " : "")}{(field ? "field" : "method")} {name} {sig} in class {JavaName(cls)}";
            if (m == null)
                throw field ? new Java.Lang.NoSuchFieldError(missing) : new Java.Lang.NoSuchMethodError(missing);
            lock (gate)
            {
                if (!ids.TryGetValue(m, out IntPtr id))
                {
                    ids[m] = id = new IntPtr(next += 4);
                    refs[id] = new Member { Info = m, Name = name, Sig = sig, Static = isStatic, Kind = sig[sig.IndexOf(')') + 1] };
                }
                return id;
            }
        }

        /// <summary>The member behind an ID, checked against the class (if given) and what the caller does with it.</summary>
        static Member MemberOf(IntPtr id, IntPtr jclass, bool isStatic, string kinds, string call)
        {
            var m = Target(id) as Member ?? throw new ArgumentException($"JNI {call}: 0x{id:x} is not a field or method ID");
            if (m.Static != isStatic || kinds.IndexOf(m.Kind) < 0 || (jclass != IntPtr.Zero && !m.Info.DeclaringType.IsAssignableFrom(ClassOf(jclass))))
                throw new InvalidOperationException($"JNI {call}: {m.Name} {m.Sig} does not fit this call");
            return m;
        }

        // ---- fields ----

        public static int GetStaticIntField(IntPtr jclass, IntPtr jfieldID) =>
            (int)((FieldInfo)MemberOf(jfieldID, jclass, true, "I", nameof(GetStaticIntField)).Info).GetValue(null);

        public static IntPtr GetStaticObjectField(IntPtr jclass, IntPtr jfieldID) =>
            NewRef(((FieldInfo)MemberOf(jfieldID, jclass, true, "L[", nameof(GetStaticObjectField)).Info).GetValue(null));

        // ---- calls ----

        /// <summary>Calls the method (or constructor) with the arguments read as its signature's parameter types say.</summary>
        static object Invoke(object self, Member m, ReadOnlySpan<JValue> args)
        {
            var values = new List<object>();
            for (int n = 1; m.Sig[n] != ')'; n++)
            {
                JValue arg = args[values.Count];
                char kind = m.Sig[n];
                while (m.Sig[n] == '[')
                    n++;
                if (m.Sig[n] == 'L')
                    n = m.Sig.IndexOf(';', n);
                values.Add(kind switch
                {
                    'Z' => arg.z, 'I' => arg.i, 'J' => arg.j, 'D' => arg.d, 'L' or '[' => Target(arg.l),
                    _ => throw new NotSupportedException($"JNI stand-in: parameter type {kind} in {m.Name}{m.Sig}"),
                });
            }
            var method = (MethodBase)m.Info;
            if (self != null)
            {
                if (!method.DeclaringType.IsInstanceOfType(self))
                    throw new ArgumentException($"JNI: a {JavaName(self.GetType())} has no method {m.Name}{m.Sig}");
                // Virtual dispatch, as Java does it: the object's own method with this name and signature.
                method = (MethodBase)FindMember(self.GetType(), m.Name, m.Sig, false, false) ?? method;
            }
            try
            {
                return method is ConstructorInfo ctor ? ctor.Invoke(values.ToArray()) : method.Invoke(self, values.ToArray());
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public static bool CallStaticBooleanMethod(IntPtr jclass, IntPtr jmethod, params ReadOnlySpan<JValue> args) =>
            (bool)Invoke(null, MemberOf(jmethod, jclass, true, "Z", nameof(CallStaticBooleanMethod)), args);

        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, params ReadOnlySpan<JValue> args) =>
            NewRef(Invoke(Target(jobject) ?? throw new ArgumentNullException(nameof(jobject)),
                MemberOf(jmethod, IntPtr.Zero, false, "L[", nameof(CallObjectMethod)), args));

        /// <summary>Makes an object of the class with the constructor GetMethodID(jclass, "&lt;init&gt;", sig) found.</summary>
        public static IntPtr NewObject(IntPtr jclass, IntPtr jmethod, params ReadOnlySpan<JValue> args)
        {
            Member m = MemberOf(jmethod, jclass, false, "V", nameof(NewObject));
            if (!(m.Info is ConstructorInfo) || m.Info.DeclaringType != ClassOf(jclass))
                throw new ArgumentException($"JNI NewObject: {m.Name}{m.Sig} is not a constructor of that class");
            return NewRef(Invoke(null, m, args));
        }

        // ---- strings ----

        public static IntPtr NewString(string text) => NewRef(text);

        public static string GetString(IntPtr value, JniHandleOwnership transfer)
        {
            object o = Target(value);
            Release(value, transfer);
            return o == null ? null : o as string ?? throw new InvalidCastException($"JNI: a {JavaName(o.GetType())} is not a java.lang.String");
        }
    }

    /// <summary>A Java array seen as a list: it wraps the array behind the handle, so reads and writes reach it.</summary>
    public sealed class JavaArray<T> : Java.Lang.Object, IList<T>
    {
        public JavaArray(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public static IList<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer) =>
            handle == IntPtr.Zero ? null
            : JNIEnv.Target(handle) is T[] ? new JavaArray<T>(handle, transfer)
            : throw new InvalidCastException($"JNI: 0x{handle:x} is not an array of {typeof(T).Name}");

        T[] Items => (T[])JNIEnv.Target(Handle);
        public T this[int index] { get => Items[index]; set => Items[index] = value; }
        public int Count => Items.Length;
        public bool IsReadOnly => false;
        public int IndexOf(T item) => Array.IndexOf(Items, item);
        public bool Contains(T item) => IndexOf(item) >= 0;
        public void CopyTo(T[] array, int arrayIndex) => Items.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)Items).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        // A Java array has a fixed length.
        public void Add(T item) => throw new NotSupportedException();
        public void Insert(int index, T item) => throw new NotSupportedException();
        public bool Remove(T item) => throw new NotSupportedException();
        public void RemoveAt(int index) => throw new NotSupportedException();
        public void Clear() => throw new NotSupportedException();
    }
}

namespace Java.Lang
{
    using Android.Runtime;

    /// <summary>
    /// A Java object as .NET sees it. Made with new (as the app's listeners and the platform's views are), it is its
    /// own Java object, and its Handle refers to itself. Made from a handle (as the binding's wrappers are), it holds
    /// a global reference to the Java object behind that handle, released by Dispose.
    /// </summary>
    [Register("java/lang/Object", DoNotGenerateAcw = true)]
    public class Object : IJavaObject
    {
        static IntPtr java_class_handle;
        IntPtr handle;
        bool disposed;

        public Object() { }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            if (handle == IntPtr.Zero)
                return; // no Java object given: this one is its own, as with new
            this.handle = transfer == JniHandleOwnership.TransferGlobalRef ? handle : JNIEnv.NewGlobalRef(handle);
            if (transfer == JniHandleOwnership.TransferLocalRef)
                JNIEnv.DeleteLocalRef(handle);
        }

        public IntPtr Handle
        {
            get
            {
                if (handle == IntPtr.Zero && !disposed)
                {
                    IntPtr own = JNIEnv.NewRef(this);
                    if (Interlocked.CompareExchange(ref handle, own, IntPtr.Zero) != IntPtr.Zero)
                        JNIEnv.DeleteGlobalRef(own);
                }
                return handle;
            }
        }

        /// <summary>The Java class and .NET type a binding type stands for (a runtime would use them for non-virtual calls).</summary>
        protected virtual IntPtr ThresholdClass => JNIEnv.FindClass("java/lang/Object", ref java_class_handle);
        protected virtual Type ThresholdType => typeof(Object);

        /// <summary>
        /// The .NET object for a Java object: the object itself if it was made in .NET, else a new wrapper of type T
        /// (for an interface, the invoker its [Register] names; for an abstract class, T's "Invoker"). Null for a
        /// zero handle; InvalidCastException when the Java object is no T.
        /// </summary>
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            object target = JNIEnv.Target(handle);
            if (target == null || target is T)
            {
                JNIEnv.Release(handle, transfer);
                return (T)target;
            }
            Type t = typeof(T);
            var register = t.GetCustomAttribute<RegisterAttribute>(false);
            Type wrapper = target is Object ? null
                : t.IsInterface ? (register?.Connector is string connector && connector != "" ? t.Assembly.GetType(connector) : null)
                : t.IsAbstract ? t.Assembly.GetType(t.FullName + "Invoker") : t;
            ConstructorInfo ctor = wrapper?.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
            if (ctor == null || (register != null && JNIEnv.TryGetClass(register.Name, out Type javaClass) && !javaClass.IsInstanceOfType(target)))
            {
                JNIEnv.Release(handle, transfer);
                throw new InvalidCastException($"Unable to convert instance of type '{JNIEnv.JavaName(target.GetType()).Replace('/', '.')}' to type '{t.FullName}'.");
            }
            try
            {
                return (T)ctor.Invoke(new object[] { handle, transfer });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            disposed = true;
            IntPtr h = Interlocked.Exchange(ref handle, IntPtr.Zero);
            if (h != IntPtr.Zero)
                JNIEnv.DeleteGlobalRef(h);
        }

        /// <summary>Java's toString() of the object; for one made in .NET, its class name and identity.</summary>
        public override string ToString()
        {
            object target = handle == IntPtr.Zero ? this : JNIEnv.Target(handle);
            return target != this ? JNIEnv.JavaToString(target)
                : JNIEnv.JavaName(GetType()).Replace('/', '.') + "@" + RuntimeHelpers.GetHashCode(this).ToString("x");
        }
    }

    /// <summary>What the VM throws when a class, field or method asked for by name and signature is not there.</summary>
    public class LinkageError : System.Exception { public LinkageError(string message) : base(message) { } }

    public class NoClassDefFoundError : LinkageError { public NoClassDefFoundError(string message) : base(message) { } }
    public class NoSuchFieldError : LinkageError { public NoSuchFieldError(string message) : base(message) { } }
    public class NoSuchMethodError : LinkageError { public NoSuchMethodError(string message) : base(message) { } }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor, Inherited = false)]
    public sealed class JavaTypeParametersAttribute : Attribute
    {
        public JavaTypeParametersAttribute(string[] typeParameters) { TypeParameters = typeParameters; }
        public string[] TypeParameters { get; }
    }
}

namespace JavaSide
{
    /// <summary>Makes a .NET type a Java class, found by this JNI name ("io/card/payment/ui/Appearance").</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Enum, Inherited = false)]
    public sealed class JavaClassAttribute : Attribute
    {
        public JavaClassAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>A member's JNI signature ("I", "()Z", ...); JNI sees only members that have one.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class JavaMemberAttribute : Attribute
    {
        public JavaMemberAttribute(string signature) { Signature = signature; }
        public string Signature { get; }
    }
}
