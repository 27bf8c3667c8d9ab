// Stand-in for the maker's library (com.beltelor.LORVARELLib.validations): field markers that the editor's validator checks.
using System;

namespace com.beltelor.LORVARELLib.validations {
  // The collection in the field must not be empty.
  [AttributeUsage(AttributeTargets.Field)] public sealed class NonEmptyAttribute : Attribute { }

  // The guid in the field must not repeat among the assets.
  [AttributeUsage(AttributeTargets.Field)] public sealed class UniqueGuidAttribute : Attribute { }
}
