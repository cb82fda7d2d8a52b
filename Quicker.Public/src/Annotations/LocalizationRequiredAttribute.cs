using System;

namespace Quicker.Public.Annotations
{
  /// <summary>
  /// Indicates that marked element should be localized or not
  /// </summary>
  /// <example>
  /// <code>
  /// [LocalizationRequiredAttribute(true)]
  /// class Foo {
  ///   string str = "my string"; // Warning: Localizable string
  /// }
  /// </code>
  /// </example>
  [AttributeUsageAttribute(AttributeTargets.All)]
  public sealed class LocalizationRequiredAttribute : Attribute {
    /// <summary>
    /// The parameterless form equals passing true, meaning localization is required.
    /// </summary>
    public LocalizationRequiredAttribute() : this(true) {}
    /// <summary>
    /// Stores the flag unchanged. False explicitly marks an element as not needing localization.
    /// </summary>
    public LocalizationRequiredAttribute(bool required) {
      Required = required;
    }
    public bool Required { get; private set; }
  }
}
