// Stand-in for Mono.Android (not served here): Android.Runtime, the marker types and JNI helpers generated bindings use, over the stand-in VM (Java.Interop.JavaVm).
using System;
using Java.Interop;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    // The Java name of a bound type or member: (name) for types and fields, (name, signature, connector) for methods;
    // a connector "GetXHandler[:Type, Assembly]" names the static method giving the callback Java calls.
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
        {
            Name = name;
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public class XAPeerMembers : JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType)
        {
        }
    }

    // A JNI call argument in the form JNIEnv's call functions take (same layout as JniArgumentValue).
    public struct JValue
    {
        private JniArgumentValue _value;

        public JValue(bool value) => _value = new JniArgumentValue(value);
        public JValue(int value) => _value = new JniArgumentValue(value);
        public JValue(IntPtr value) => _value = new JniArgumentValue(value);
    }

    public static class JNINativeWrapper
    {
        // The callback Java calls; the stand-in VM calls it as it is.
        public static Delegate CreateDelegate(Delegate dlg) => dlg ?? throw new ArgumentNullException(nameof(dlg));
    }

    public static class CharSequence
    {
        public static IntPtr ToLocalJniHandle(Java.Lang.ICharSequence value) =>
            value == null ? IntPtr.Zero : JavaVm.ToRef(JavaVm.Target(value.Handle));
    }

    public static class JNIEnv
    {
        public static IntPtr ToLocalJniHandle(IJavaObject value) =>
            value == null || value.Handle == IntPtr.Zero ? IntPtr.Zero : JavaVm.ToRef(JavaVm.Target(value.Handle));

        public static void DeleteLocalRef(IntPtr handle) => JavaVm.DeleteRef(handle);
        public static IntPtr NewGlobalRef(IntPtr handle) => JavaVm.ToRef(JavaVm.Target(handle));
        public static void DeleteGlobalRef(IntPtr handle) => JavaVm.DeleteRef(handle);

        public static IntPtr NewString(string text) => JavaVm.ToRef(text);

        public static string GetString(IntPtr handle, JniHandleOwnership transfer)
        {
            var text = (string)JavaVm.Target(handle);
            if (transfer != JniHandleOwnership.DoNotTransfer) JavaVm.DeleteRef(handle);
            return text;
        }

        public static IntPtr GetObjectClass(IntPtr handle) => JavaVm.GetObjectClass(handle);
        public static bool IsInstanceOf(IntPtr handle, IntPtr classRef) => JavaVm.IsInstanceOf(handle, classRef);
        public static string GetClassNameFromInstance(IntPtr handle) => JavaVm.GetClassNameFromInstance(handle);
        public static IntPtr GetMethodID(IntPtr classRef, string name, string signature) => JavaVm.GetMethodID(classRef, name, signature);

        public static unsafe void CallVoidMethod(IntPtr handle, IntPtr methodId, JValue* parameters) =>
            JavaVm.Invoke(JavaVm.Target(handle), JavaVm.MethodId(methodId), (JniArgumentValue*)parameters);

        // A Java array as a managed array of the element type (object elements become their managed peers).
        public static Array GetArray(IntPtr handle, JniHandleOwnership transfer, Type elementType)
        {
            var source = (Array)JavaVm.Target(handle);
            if (source == null) return null;
            var result = Array.CreateInstance(elementType, source.Length);
            for (var k = 0; k < source.Length; k++)
            {
                var item = source.GetValue(k);
                result.SetValue(elementType.IsPrimitive ? item : Java.Lang.Object.GetObject(JavaVm.ToRef(item), JniHandleOwnership.TransferLocalRef, elementType), k);
            }
            if (transfer != JniHandleOwnership.DoNotTransfer) JavaVm.DeleteRef(handle);
            return result;
        }

        public static unsafe IntPtr StartCreateInstance(string jniClassName, string signature, params JValue[] parameters)
        {
            fixed (JValue* args = parameters)
                return JavaVm.NewObject(jniClassName, signature, (JniArgumentValue*)args);
        }

        // The constructor already ran in StartCreateInstance.
        public static void FinishCreateInstance(IntPtr instance, string signature, params JValue[] parameters)
        {
        }
    }
}
