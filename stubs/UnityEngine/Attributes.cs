// Stand-in for the Unity editor attributes that src/ puts on its classes and fields (Unity engine API, not available here); they only mark.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute
    {
        public readonly float height;
        public SpaceAttribute(float height) { this.height = height; }
    }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute
    {
        public readonly string componentMenu;
        public readonly int componentOrder;
        /// <summary>
        /// Only this two-argument constructor exists here, while Unity's AddComponentMenu can also
        /// take the menu name alone.
        /// </summary>
        public AddComponentMenu(string menuName, int order) { componentMenu = menuName; componentOrder = order; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute
    {
        public readonly Type RequiredType;
        public RequireComponent(Type requiredComponent) { RequiredType = requiredComponent; }
    }
}
