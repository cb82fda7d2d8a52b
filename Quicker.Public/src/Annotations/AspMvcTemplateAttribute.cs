/*
 * Marker attribute with no members, usable on properties, fields and parameters.
 */
using System;

namespace Quicker.Public.Annotations
{
  [AttributeUsage(
    AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
  public sealed class AspMvcTemplateAttribute : Attribute {}
}
