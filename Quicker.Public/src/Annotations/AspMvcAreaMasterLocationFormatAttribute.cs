/*
 * Attribute holding one format string, set only by its constructor, and allowed several times on
 * an assembly, property or field.
 */
using System;

namespace Quicker.Public.Annotations
{
  [AttributeUsage(
    AttributeTargets.Assembly | AttributeTargets.Property | AttributeTargets.Field,
    AllowMultiple = true)]
  public sealed class AspMvcAreaMasterLocationFormatAttribute : Attribute {
    public AspMvcAreaMasterLocationFormatAttribute([NotNull] String format) {
      Format = format;
    }
    [NotNull]
    public String Format { get; private set; }
  }
}
