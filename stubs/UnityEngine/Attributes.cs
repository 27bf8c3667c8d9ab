// Stand-in for the Unity engine (UnityEngine, UnityEngine.Serialization, UnityEngine.Rendering): attributes and small enums.
using System;

namespace UnityEngine {
  [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
  [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute {
    public Type m_Type0, m_Type1, m_Type2;
    public RequireComponent(Type t0, Type t1 = null, Type t2 = null) { m_Type0 = t0; m_Type1 = t1; m_Type2 = t2; }
  }
  [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenu : Attribute {
    public string menuName { get; set; }
    public string fileName { get; set; }
  }
  [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute {
    /// <summary>
    /// The menu name is dropped here; Unity keeps it as componentMenu.
    /// </summary>
    public AddComponentMenu(string menuName) { }
  }
  [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
  public abstract class PropertyAttribute : Attribute { }
  [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : PropertyAttribute {
    /// <summary>
    /// The header text is dropped, as are the tooltip and the range limits below; Unity keeps them
    /// as the readonly fields header, tooltip, min and max.
    /// </summary>
    public HeaderAttribute(string header) { }
  }
  [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : PropertyAttribute {
    public TooltipAttribute(string tooltip) { }
  }
  [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute {
    public RangeAttribute(float min, float max) { }
  }

  [Flags] public enum HideFlags {
    None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
    DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
  }
  public enum RuntimePlatform {
    OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
  }
}

namespace UnityEngine.Serialization {
  [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class FormerlySerializedAsAttribute : Attribute {
    public FormerlySerializedAsAttribute(string oldName) { }
  }
}

namespace UnityEngine.Rendering {
  public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
