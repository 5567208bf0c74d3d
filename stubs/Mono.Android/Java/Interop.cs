// Stand-in for Mono.Android (not served here): Java.Interop, the JNI layer bindings call through; here the "VM" is a table of references to plain C# stand-ins of Java classes, found by JNI name and member signature.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using Android.Runtime;

namespace Java.Interop
{
    public struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }

    // One JNI call argument: a primitive or an object reference (a handle), as a union.
    [StructLayout(LayoutKind.Explicit)]
    public struct JniArgumentValue
    {
        [FieldOffset(0)] internal bool z;
        [FieldOffset(0)] internal int i;
        [FieldOffset(0)] internal long j;
        [FieldOffset(0)] internal float f;
        [FieldOffset(0)] internal IntPtr l;

        public JniArgumentValue(bool value) : this() { z = value; }
        public JniArgumentValue(int value) : this() { i = value; }
        public JniArgumentValue(long value) : this() { j = value; }
        public JniArgumentValue(float value) : this() { f = value; }
        public JniArgumentValue(IntPtr value) : this() { l = value; }
    }

    public interface IJavaPeerable : IDisposable
    {
        JniPeerMembers JniPeerMembers { get; }
        JniObjectReference PeerReference { get; }
    }

    public sealed class JniType
    {
        internal JniType(string name)
        {
            PeerReference = new JniObjectReference(JavaVm.ClassRef(name));
        }

        public JniObjectReference PeerReference { get; }
    }

    // A bound class's members, reached by "name.signature" ids on the Java object behind a peer.
    public class JniPeerMembers
    {
        private JniType _type;

        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            InstanceMethods = new JniInstanceMethods(this);
            StaticMethods = new JniStaticMethods(this);
            InstanceFields = new JniInstanceFields();
            StaticFields = new JniStaticFields(this);
        }

        public string JniPeerTypeName { get; }
        public Type ManagedPeerType { get; }
        public JniType JniPeerType => _type ??= new JniType(JniPeerTypeName);
        public JniInstanceMethods InstanceMethods { get; }
        public JniStaticMethods StaticMethods { get; }
        public JniInstanceFields InstanceFields { get; }
        public JniStaticFields StaticFields { get; }

        public sealed unsafe class JniInstanceMethods
        {
            private readonly JniPeerMembers _members;

            internal JniInstanceMethods(JniPeerMembers members) => _members = members;

            // Creates the Java object (its stand-in's constructor with this signature runs here); a managed subclass gets an object of the bound class.
            public JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters) =>
                new JniObjectReference(JavaVm.NewObject(_members.JniPeerTypeName, constructorSignature, parameters));

            // The constructor already ran in StartCreateInstance.
            public void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters)
            {
            }

            public JniObjectReference InvokeVirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) =>
                new JniObjectReference(JavaVm.ToRef(JavaVm.Invoke(self, encodedMember, parameters)));

            public void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => JavaVm.Invoke(self, encodedMember, parameters);
            public void InvokeAbstractVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => JavaVm.Invoke(self, encodedMember, parameters);
            public int InvokeVirtualInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => (int)JavaVm.Invoke(self, encodedMember, parameters);
            public long InvokeVirtualInt64Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => (long)JavaVm.Invoke(self, encodedMember, parameters);
            public float InvokeVirtualSingleMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => (float)JavaVm.Invoke(self, encodedMember, parameters);
            public bool InvokeVirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => (bool)JavaVm.Invoke(self, encodedMember, parameters);
        }

        public sealed unsafe class JniStaticMethods
        {
            private readonly JniPeerMembers _members;

            internal JniStaticMethods(JniPeerMembers members) => _members = members;

            public JniObjectReference InvokeObjectMethod(string encodedMember, JniArgumentValue* parameters) =>
                new JniObjectReference(JavaVm.ToRef(JavaVm.InvokeStatic(_members.JniPeerTypeName, encodedMember, parameters)));

            public void InvokeVoidMethod(string encodedMember, JniArgumentValue* parameters) => JavaVm.InvokeStatic(_members.JniPeerTypeName, encodedMember, parameters);
        }

        public sealed class JniInstanceFields
        {
            public JniObjectReference GetObjectValue(string encodedMember, IJavaPeerable self) => new JniObjectReference(JavaVm.ToRef(JavaVm.GetField(self, encodedMember)));
            public int GetInt32Value(string encodedMember, IJavaPeerable self) => (int)JavaVm.GetField(self, encodedMember);
            public float GetSingleValue(string encodedMember, IJavaPeerable self) => (float)JavaVm.GetField(self, encodedMember);
            public void SetValue(string encodedMember, IJavaPeerable self, JniObjectReference value) => JavaVm.SetField(self, encodedMember, JavaVm.Target(value.Handle));
            public void SetValue(string encodedMember, IJavaPeerable self, int value) => JavaVm.SetField(self, encodedMember, value);
            public void SetValue(string encodedMember, IJavaPeerable self, float value) => JavaVm.SetField(self, encodedMember, value);
        }

        public sealed class JniStaticFields
        {
            private readonly JniPeerMembers _members;

            internal JniStaticFields(JniPeerMembers members) => _members = members;

            public JniObjectReference GetObjectValue(string encodedMember) =>
                new JniObjectReference(JavaVm.ToRef(JavaVm.GetStaticField(_members.JniPeerTypeName, encodedMember)));
        }
    }

    // Marks a plain C# class (or interface) as the stand-in of the Java class with this JNI name ("com/example/Foo$Bar").
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = false)]
    public sealed class JavaClassAttribute : Attribute
    {
        public JavaClassAttribute(string name) => Name = name;
        public string Name { get; }
    }

    // Marks a stand-in member as a Java member by its JNI id: "name.(args)ret" for methods, "(args)V" for constructors, "name.type" for fields.
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class JavaMemberAttribute : Attribute
    {
        public JavaMemberAttribute(string id) => Id = id;
        public string Id { get; }
    }

    // The stand-in Java VM: references (handles) to its objects, the Java classes (stand-ins marked [JavaClass], found in
    // Mono.Android and on the classpath, the *.Java.dll assemblies beside the app), and calls both ways: managed peers call
    // the stand-ins' members, and the stand-ins call back into managed peers through the connectors of their [Register] members.
    public static class JavaVm
    {
        private sealed class Ref
        {
            public object Strong;
            public WeakReference Weak;
            public object Target => Strong ?? Weak?.Target;
        }

        // What a class reference points at.
        private sealed class JavaClass
        {
            public string Name;
            public Type StandIn;
        }

        // The Java side of an object created for a managed class that has no stand-in (a callable wrapper): calls on it reach its managed peer.
        private sealed class CallableWrapper
        {
            public string ClassName;
        }

        private static readonly object Gate = new object();
        private static readonly Dictionary<IntPtr, Ref> Refs = new Dictionary<IntPtr, Ref>();
        private static readonly ConditionalWeakTable<object, WeakReference<Java.Lang.Object>> Peers = new ConditionalWeakTable<object, WeakReference<Java.Lang.Object>>();
        private static readonly Dictionary<string, JavaClass> ClassesByName = new Dictionary<string, JavaClass>();
        private static readonly Dictionary<string, IntPtr> ClassRefs = new Dictionary<string, IntPtr>();
        private static readonly Dictionary<IntPtr, string> MethodIds = new Dictionary<IntPtr, string>();
        private static readonly Dictionary<(Type, string), MemberInfo> Members = new Dictionary<(Type, string), MemberInfo>();
        private static long _next;
        private static bool _classpathLoaded;

        // --- references ---

        // A new (strong) reference to a Java object; null gives the null reference.
        public static IntPtr ToRef(object target)
        {
            if (target == null) return IntPtr.Zero;
            return Add(new Ref { Strong = target });
        }

        // A managed peer's own reference; it does not keep the peer alive.
        internal static IntPtr NewPeerRef(Java.Lang.Object peer) => Add(new Ref { Weak = new WeakReference(peer) });

        private static IntPtr Add(Ref r)
        {
            var handle = new IntPtr(Interlocked.Increment(ref _next));
            lock (Gate) Refs[handle] = r;
            return handle;
        }

        // The Java object a reference points at (a managed peer when the object is one); null for the null reference.
        public static object Target(IntPtr handle)
        {
            if (handle == IntPtr.Zero) return null;
            lock (Gate)
                if (Refs.TryGetValue(handle, out var r) && r.Target is object target) return target;
            throw new ArgumentException($"JNI DETECTED ERROR: invalid reference 0x{handle.ToInt64():x}");
        }

        public static void DeleteRef(IntPtr handle)
        {
            if (handle == IntPtr.Zero) return;
            lock (Gate) Refs.Remove(handle);
        }

        // A peer takes a reference: it owns it (transferred) or gets its own (not transferred); the object's peer is now this one.
        internal static IntPtr Adopt(Java.Lang.Object peer, IntPtr handle, JniHandleOwnership transfer)
        {
            if (handle == IntPtr.Zero) return IntPtr.Zero;
            var target = Target(handle);
            if (transfer == JniHandleOwnership.DoNotTransfer) handle = ToRef(target);
            if (!ReferenceEquals(target, peer)) Peers.AddOrUpdate(target, new WeakReference<Java.Lang.Object>(peer));
            return handle;
        }

        internal static void Release(Java.Lang.Object peer, IntPtr handle)
        {
            object target;
            lock (Gate) target = Refs.TryGetValue(handle, out var r) ? r.Target : null;
            if (target != null && Peers.TryGetValue(target, out var weak) && weak.TryGetTarget(out var current) && ReferenceEquals(current, peer))
                Peers.Remove(target);
            DeleteRef(handle);
        }

        // The managed peer of the object a reference points at (existing, or a new wrapper of the requested type).
        internal static object GetObject(IntPtr handle, JniHandleOwnership transfer, Type type)
        {
            if (handle == IntPtr.Zero) return null;
            var target = Target(handle);
            var peer = target as Java.Lang.Object;
            if (peer == null && Peers.TryGetValue(target, out var weak)) weak.TryGetTarget(out peer);
            if (peer != null && type.IsInstanceOfType(peer))
            {
                if (transfer != JniHandleOwnership.DoNotTransfer) DeleteRef(handle);
                return peer;
            }
            var wrapper = target is string && type.IsAssignableFrom(typeof(Java.Lang.String)) ? typeof(Java.Lang.String) : WrapperType(type);
            return Activator.CreateInstance(wrapper, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { handle, transfer }, null);
        }

        // A class wraps as itself; an interface or abstract class through its invoker (named by its [Register] or "<Name>Invoker").
        private static Type WrapperType(Type type)
        {
            if (!type.IsInterface && !type.IsAbstract) return type;
            var invokerName = type.GetCustomAttribute<RegisterAttribute>(false)?.Connector;
            if (string.IsNullOrEmpty(invokerName)) invokerName = type.FullName + "Invoker";
            return type.Assembly.GetType(invokerName.Split(',')[0].Trim())
                ?? throw new InvalidCastException($"no managed wrapper for {type.FullName}");
        }

        // --- classes ---

        internal static IntPtr ClassRef(string name)
        {
            lock (Gate)
                if (ClassRefs.TryGetValue(name, out var known)) return known;
            var handle = ToRef(FindClass(name) ?? new JavaClass { Name = name });
            lock (Gate)
            {
                if (ClassRefs.TryGetValue(name, out var raced)) { DeleteRef(handle); return raced; }
                ClassRefs[name] = handle;
            }
            return handle;
        }

        private static JavaClass FindClass(string name)
        {
            lock (Gate)
            {
                if (!_classpathLoaded)
                {
                    _classpathLoaded = true;
                    var assemblies = new List<Assembly> { typeof(JavaVm).Assembly };
                    var dir = AppContext.BaseDirectory;
                    if (Directory.Exists(dir))
                        foreach (var file in Directory.GetFiles(dir, "*.Java.dll"))
                            assemblies.Add(Load(file));
                    foreach (var type in assemblies.SelectMany(a => a.GetTypes()))
                        if (type.GetCustomAttribute<JavaClassAttribute>(false) is JavaClassAttribute java)
                            ClassesByName[java.Name] = new JavaClass { Name = java.Name, StandIn = type };
                }
                return ClassesByName.TryGetValue(name, out var found) ? found : null;
            }
        }

        // By name first (the app's own dependency, loaded once); a file that is not one is loaded from its path.
        private static Assembly Load(string file)
        {
            try
            {
                return Assembly.Load(AssemblyName.GetAssemblyName(file));
            }
            catch (FileNotFoundException)
            {
                return System.Runtime.Loader.AssemblyLoadContext.Default.LoadFromAssemblyPath(file);
            }
        }

        private static Type StandIn(string className) =>
            FindClass(className)?.StandIn ?? throw new Java.Lang.NoClassDefFoundError(className);

        // The JNI names of what an object is: its stand-in's classes and interfaces, or the [Register] names of a managed peer's types.
        private static IEnumerable<string> ClassNames(object target)
        {
            if (target is CallableWrapper acw) yield return acw.ClassName;
            var type = target.GetType();
            foreach (var t in Ancestors(type).Concat(type.GetInterfaces()))
            {
                var name = t.GetCustomAttribute<JavaClassAttribute>(false)?.Name ?? t.GetCustomAttribute<RegisterAttribute>(false)?.Name;
                if (name != null) yield return name;
            }
            if (target is string) yield return "java/lang/String";
            yield return "java/lang/Object";
        }

        private static IEnumerable<Type> Ancestors(Type type)
        {
            for (; type != null; type = type.BaseType) yield return type;
        }

        // "instanceof" for the Java side: is the object (a stand-in or a managed peer) of the class with this JNI name?
        public static bool IsInstanceOf(object target, string className)
        {
            if (target == null) return false;
            if (ClassNames(target).Contains(className)) return true;
            return Peers.TryGetValue(target, out var weak) && weak.TryGetTarget(out var peer) && ClassNames(peer).Contains(className);
        }

        internal static bool IsInstanceOf(IntPtr handle, IntPtr classRef) => IsInstanceOf(Target(handle), ((JavaClass)Target(classRef)).Name);

        internal static IntPtr GetObjectClass(IntPtr handle) => ToRef(Target(ClassRef(ClassNames(Target(handle)).First())));

        internal static string GetClassNameFromInstance(IntPtr handle) => ClassNames(Target(handle)).First().Replace('/', '.');

        internal static IntPtr GetMethodID(IntPtr classRef, string name, string signature)
        {
            var id = name + "." + signature;
            lock (Gate)
            {
                foreach (var pair in MethodIds)
                    if (pair.Value == id) return pair.Key;
                var handle = new IntPtr(Interlocked.Increment(ref _next));
                MethodIds[handle] = id;
                return handle;
            }
        }

        internal static string MethodId(IntPtr methodId)
        {
            lock (Gate) return MethodIds[methodId];
        }

        // --- calls from managed code into the Java side ---

        internal static unsafe IntPtr NewObject(string className, string signature, JniArgumentValue* args)
        {
            var type = FindClass(className)?.StandIn;
            // A Java class generated for a managed type: its object is a callable wrapper whose peer is attached next.
            if (type == null) return ToRef(new CallableWrapper { ClassName = className });
            var ctor = (ConstructorInfo)Member(type, signature, className);
            return ToRef(Call(() => ctor.Invoke(FromJni(signature, args))));
        }

        internal static unsafe object Invoke(IJavaPeerable self, string id, JniArgumentValue* args) => Invoke(Target(((IJavaObject)self).Handle), id, args);

        internal static unsafe object Invoke(object target, string id, JniArgumentValue* args) => CallMember(target, id, FromJni(Signature(id), args));

        internal static unsafe object InvokeStatic(string className, string id, JniArgumentValue* args)
        {
            var method = (MethodInfo)Member(StandIn(className), id, className);
            return Call(() => method.Invoke(null, FromJni(Signature(id), args)));
        }

        internal static object GetField(IJavaPeerable self, string id)
        {
            var target = Target(((IJavaObject)self).Handle);
            return GetValue(Member(target.GetType(), id, ClassNames(target).First()), target);
        }

        internal static void SetField(IJavaPeerable self, string id, object value)
        {
            var target = Target(((IJavaObject)self).Handle);
            var member = Member(target.GetType(), id, ClassNames(target).First());
            if (member is FieldInfo field) field.SetValue(target, value);
            else ((PropertyInfo)member).SetValue(target, value);
        }

        internal static object GetStaticField(string className, string id) => GetValue(Member(StandIn(className), id, className), null);

        private static object GetValue(MemberInfo member, object target) =>
            member is FieldInfo field ? field.GetValue(target) : ((PropertyInfo)member).GetValue(target);

        // --- calls from the Java side ---

        // Calls a Java method on an object: a stand-in's [JavaMember], else the managed peer's [Register] member through its connector.
        public static object Call(object target, string name, string signature, params object[] args)
        {
            if (target == null) throw new Java.Lang.NullPointerException($"{name} on a null object");
            return CallMember(target, name + "." + signature, args);
        }

        private static object CallMember(object target, string id, object[] args)
        {
            var member = target is Java.Lang.Object || target is CallableWrapper ? null : FindMember(target.GetType(), id);
            if (member is MethodInfo method) return Call(() => method.Invoke(target, args));
            if (member is PropertyInfo property) return Call(() => property.GetValue(target));
            var peer = target as Java.Lang.Object;
            if (peer == null && Peers.TryGetValue(target, out var weak)) weak.TryGetTarget(out peer);
            if (peer == null) throw new Java.Lang.NoSuchMethodError($"{ClassNames(target).First()}.{id}");
            return CallPeer(peer, id, args);
        }

        // What Java does when it calls a method a managed type implements: the [Register] connector gives the native callback, called with JNI values.
        private static object CallPeer(Java.Lang.Object peer, string id, object[] args)
        {
            var dot = id.IndexOf('.');
            var name = id.Substring(0, dot);
            var signature = id.Substring(dot + 1);
            var type = peer.GetType();
            var register = Ancestors(type).Concat(type.GetInterfaces())
                .SelectMany(t => t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Select(m => (Type: t, Register: m.GetCustomAttribute<RegisterAttribute>(false))))
                .FirstOrDefault(m => m.Register != null && m.Register.Name == name && m.Register.Signature == signature && !string.IsNullOrEmpty(m.Register.Connector));
            if (register.Register == null) throw new Java.Lang.NoSuchMethodError($"{type.FullName}.{id}");
            var connector = register.Register.Connector.Split(new[] { ':' }, 2);
            var holder = connector.Length > 1 ? Type.GetType(connector[1].Trim(), true) : register.Type;
            var handler = holder.GetMethod(connector[0], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                ?? throw new Java.Lang.NoSuchMethodError($"{holder.FullName}.{connector[0]}");
            var callback = (Delegate)handler.Invoke(null, null);
            var types = ParameterTypes(signature);
            var jni = new object[args.Length + 2];
            var locals = new List<IntPtr>();
            jni[0] = IntPtr.Zero;
            jni[1] = ToRef(peer);
            locals.Add((IntPtr)jni[1]);
            for (var k = 0; k < args.Length; k++)
            {
                if (types[k][0] == 'L' || types[k][0] == '[') { var h = ToRef(args[k]); locals.Add(h); jni[k + 2] = h; }
                else jni[k + 2] = args[k];
            }
            try
            {
                var result = Call(() => callback.DynamicInvoke(jni));
                if (result is IntPtr returned && (ReturnType(signature)[0] == 'L' || ReturnType(signature)[0] == '['))
                {
                    var value = Target(returned);
                    DeleteRef(returned);
                    return value;
                }
                return result;
            }
            finally
            {
                foreach (var h in locals) DeleteRef(h);
            }
        }

        private static object Call(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        // --- members and signatures ---

        private static MemberInfo Member(Type type, string id, string className) =>
            FindMember(type, id) ?? throw new Java.Lang.NoSuchMethodError($"{className}.{id}");

        private static MemberInfo FindMember(Type type, string id)
        {
            lock (Gate)
            {
                if (Members.TryGetValue((type, id), out var known)) return known;
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var found = Ancestors(type).SelectMany(t => t.GetMembers(all))
                    .FirstOrDefault(m => m.GetCustomAttribute<JavaMemberAttribute>(false)?.Id == id);
                return Members[(type, id)] = found;
            }
        }

        // "name.(args)ret" or "(args)ret" gives "(args)ret".
        private static string Signature(string id) => id.StartsWith("(", StringComparison.Ordinal) ? id : id.Substring(id.IndexOf('.') + 1);

        private static string ReturnType(string signature) => signature.Substring(signature.IndexOf(')') + 1);

        private static List<string> ParameterTypes(string signature)
        {
            var types = new List<string>();
            for (var k = signature.IndexOf('(') + 1; signature[k] != ')';)
            {
                var start = k;
                while (signature[k] == '[') k++;
                k = signature[k] == 'L' ? signature.IndexOf(';', k) + 1 : k + 1;
                types.Add(signature.Substring(start, k - start));
            }
            return types;
        }

        // The arguments as the Java side sees them: primitives, and the objects their references point at.
        private static unsafe object[] FromJni(string signature, JniArgumentValue* args)
        {
            var types = ParameterTypes(signature);
            var values = new object[types.Count];
            for (var k = 0; k < values.Length; k++)
                values[k] = types[k][0] switch
                {
                    'Z' => args[k].z,
                    'I' => args[k].i,
                    'J' => args[k].j,
                    'F' => args[k].f,
                    'L' or '[' => Target(args[k].l),
                    _ => throw new NotSupportedException($"JNI type {types[k]}"),
                };
            return values;
        }
    }
}
