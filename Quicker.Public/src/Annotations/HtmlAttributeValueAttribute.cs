/*
 * Attribute carrying one name string, fixed at construction, applicable once to a property, field
 * or parameter.
 */
using System;

namespace Quicker.Public.Annotations
{
  [AttributeUsage(
    AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
  public sealed class HtmlAttributeValueAttribute : Attribute {
    public HtmlAttributeValueAttribute([NotNull] String name) {
      Name = name;
    }
    [NotNull]
    public String Name { get; private set; }
  }
}
