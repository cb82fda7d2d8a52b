using System;

namespace Quicker.Public.Annotations
{
  /// <summary>
  /// Marker with no data; tools read only its presence on the type.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class| AttributeTargets.Struct | AttributeTargets.Interface)]
  public sealed class CannotApplyEqualityOperatorAttribute : Attribute {
    public CannotApplyEqualityOperatorAttribute() {
    }
  }

  /// <summary>
  /// When applied to a target attribute, specifies a requirement for any type which is marked with
  /// the target attribute to implement or inherit specific type or types.
  /// </summary>
  /// <example>
  /// [BaseTypeRequired(typeof(IComponent)] // Specify requirement
  /// public class ComponentAttribute : Attribute {}
  /// [Component] // ComponentAttribute requires implementing IComponent interface
  /// public class MyComponent : IComponent {}
  /// </example>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  [BaseTypeRequired(typeof(Attribute))]
  public sealed class BaseTypeRequiredAttribute : Attribute 
  {
    /// <summary>
    /// Stores baseType without a null check. BaseTypeRequired on this class limits it to attribute
    /// classes.
    /// </summary>
    public BaseTypeRequiredAttribute([NotNull] Type baseType)
    {
      BaseType = baseType;
    }

    [NotNull]
    public Type BaseType { get; private set; }
  }
}
