// Stand-in for the AdvancedInspector editor plug-in (AdvancedInspector): inspector attributes, kept as plain data.
using System;
using UnityEngine;

namespace AdvancedInspector {
  public enum HelpType { None, Info, Information, Warning, Error, Comment, Tooltip }
  public enum HelpPosition { Before, After }
  public enum TextFieldType { Standard, Password, Area, Tag, File, Folder }
  public enum RenderList { Default }

  public class AdvancedInspectorAttribute : Attribute {
    public readonly bool inspectDefaultItems;
    public AdvancedInspectorAttribute(bool inspectDefaultItems = false) { this.inspectDefaultItems = inspectDefaultItems; }
  }
  public class CreateDerivedAttribute : Attribute { }
  public class ReadOnlyAttribute : Attribute { }

  public class HelpAttribute : Attribute {
    public readonly HelpType type;
    public readonly string message, methodName;
    public HelpPosition Position { get; set; } = HelpPosition.After;
    public HelpAttribute(HelpType type, string message) { this.type = type; this.message = message; }
    public HelpAttribute(HelpType type, HelpPosition position, string message) : this(type, message) { Position = position; }
    public HelpAttribute(string methodName) { this.methodName = methodName; }
  }

  public class HelpItem {
    public readonly HelpType type;
    public readonly string message;
    public HelpItem(HelpType type, string message) { this.type = type; this.message = message; }
  }

  public class InspectAttribute : Attribute {
    public readonly string conditionMethod;
    public int Priority { get; set; }
    public RenderList RenderList { get; set; }
    public InspectAttribute(string conditionMethod = null) { this.conditionMethod = conditionMethod; }
  }

  public class GroupAttribute : Attribute {
    public readonly string name;
    public string Description { get; set; }
    public GroupAttribute(string name) { this.name = name; }
  }

  public class TabAttribute : Attribute {
    public readonly object tab;
    public TabAttribute(object tab) { this.tab = tab; }
  }

  public class TextFieldAttribute : Attribute {
    public readonly TextFieldType type;
    public TextFieldAttribute(TextFieldType type) { this.type = type; }
  }

  public class ExpandableAttribute : Attribute {
    public readonly bool expandable;
    public bool AlwaysExpanded { get; set; }
    public ExpandableAttribute(bool expandable = true) { this.expandable = expandable; }
  }

  public class CollectionAttribute : Attribute {
    public readonly Type enumType;
    public bool AlwaysExpanded { get; set; }
    public CollectionAttribute(Type enumType = null) { this.enumType = enumType; }
  }

  public class DescriptorAttribute : Attribute {
    public string Name { get; set; }
  }

  public class RangeValueAttribute : Attribute {
    public readonly float min, max;
    public RangeValueAttribute(float min, float max) { this.min = min; this.max = max; }
  }

  // A range that the inspector edits as one value.
  [Serializable] public struct RangeFloat {
    public float min, max;
    public RangeFloat(float min, float max) { this.min = min; this.max = max; }
  }

  public class Description {
    public readonly string name;
    public Description(string name) { this.name = name; }
  }

  public abstract class ComponentMonoBehaviour : MonoBehaviour { }
}
