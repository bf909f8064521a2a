// Stand-in for the attributes of UnityEngine (Unity 5 engine) that the game puts on its classes
// and fields; SerializeField and RequireComponent are read by the stand-in.
using System;

namespace UnityEngine
{
    /// <summary>Serializes a non-public field.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    /// <summary>Hides a serialized field in the inspector.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    /// <summary>Adds the named components before this one.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>The required type.</summary>
        public Type m_Type0;

        /// <summary>Requires one type.</summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    /// <summary>One component of the type an object.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }

    /// <summary>Menu place of a component.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>Names the menu place.</summary>
        public AddComponentMenu(string menuName) { }
    }

    /// <summary>Inspector tooltip.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        /// <summary>Gives the tooltip.</summary>
        public TooltipAttribute(string tooltip) { }
    }

    /// <summary>Inspector range.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>Gives the range.</summary>
        public RangeAttribute(float min, float max) { }
    }
}
