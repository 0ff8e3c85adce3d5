// Stand-in for Unity's attributes (SerializeField, RequireComponent, Header, ...), the serialization callback
// interface, and the attribute-only namespaces UnityEngine.Serialization, UnityEngine.Scripting and AOT.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class SelectionBaseAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;
        public ContextMenu(string itemName) { menuItem = itemName; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        readonly string m_oldName;
        public FormerlySerializedAsAttribute(string oldName) { m_oldName = oldName; }
        public string oldName { get { return m_oldName; } }
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class PreserveAttribute : Attribute { }
}

namespace UnityEngine.Rendering
{
    public enum CompareFunction { Disabled = 0, Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8 }
    public enum StencilOp { Keep = 0, Zero = 1, Replace = 2, IncrementSaturate = 3, DecrementSaturate = 4, Invert = 5, IncrementWrap = 6, DecrementWrap = 7 }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
    }
}

namespace UnityEngine.Assertions
{
    // Failed assertions are logged, as Unity does while raiseExceptions is off.
    public static class Assert
    {
        public static bool raiseExceptions = false;
        static void Fail(string message)
        {
            // Unity throws an AssertionException here, while this stub throws a plain
            // System.Exception.
            if (raiseExceptions) throw new Exception("Assertion failed. " + message);
            Debug.LogError("Assertion failed. " + message);
        }
        /// <summary>
        /// Unity marks these methods Conditional("UNITY_ASSERTIONS"), so builds without that symbol
        /// drop the calls. This stub has no such attribute, so it always checks.
        /// </summary>
        public static void IsTrue(bool condition, string message = null) { if (!condition) Fail(message ?? "Value was False"); }
        public static void IsFalse(bool condition, string message = null) { if (condition) Fail(message ?? "Value was True"); }
        public static void IsNull(Object value, string message = null) { if (value != null) Fail(message ?? "Value was not Null"); }
        public static void IsNotNull(Object value, string message = null) { if (value == null) Fail(message ?? "Value was Null"); }
        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!System.Collections.Generic.EqualityComparer<T>.Default.Equals(expected, actual)) Fail(message ?? "Values are not equal: " + expected + " != " + actual);
        }
    }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}
