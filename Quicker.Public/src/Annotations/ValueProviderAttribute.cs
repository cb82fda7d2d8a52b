using System;

namespace Quicker.Public.Annotations {
  /// <summary>
  /// Indicates that the value of the marked element could be provided by an implicitly named source, 
  /// for example XML element which name is provided elsewhere
  /// Example:
  /// <code>
  /// [UsedImplicitly]
  /// public class PersonDto {
  ///   [ValueProvider("p")] // Adds support to refactoring rename
  ///   public string Name { get; set; }
  /// }
  /// 
  /// [UsedImplicitly]
  /// public class Startup {
  ///   public Startup()
  ///   {
  ///     var root = new AstNode(attributes: new PersonDto{Name = "John Smith"});
  ///   }
  /// }
  /// </code>
  /// </summary>
  [AttributeUsage(
    AttributeTargets.Property
    | AttributeTargets.Field
    | AttributeTargets.Parameter,
    AllowMultiple = true)]
  public sealed class ValueProviderAttribute : Attribute {
    /// <summary>
    /// Stores name exactly as given. No null check runs here despite NotNull. AllowMultiple lets
    /// several be stacked on one target.
    /// </summary>
    public ValueProviderAttribute([NotNull] String name) {
      Name = name;
    }
    [NotNull]
    public String Name { get; private set; }
  }
}
