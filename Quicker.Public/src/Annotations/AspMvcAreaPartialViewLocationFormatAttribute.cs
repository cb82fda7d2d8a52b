/*
 * Attribute carrying a single format string, fixed at construction, which may be applied
 * repeatedly to assemblies, properties or fields.
 */
using System;

namespace Quicker.Public.Annotations
{
  [AttributeUsage(
    AttributeTargets.Assembly | AttributeTargets.Property | AttributeTargets.Field,
    AllowMultiple = true)]
  public sealed class AspMvcAreaPartialViewLocationFormatAttribute : Attribute {
    public AspMvcAreaPartialViewLocationFormatAttribute([NotNull] String format) {
      Format = format;
    }
    [NotNull]
    public String Format { get; private set; }
  }
}
