// Stand-in for the engine's script attributes and SendMessageOptions: markers read by the stand-in (SerializeField, RequireComponent) or ignored.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// Both bounds are dropped here, whereas Unity keeps them in the attribute's public min and
        /// max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
