/*
 * Marker attribute with no members, allowed only on properties and parameters.
 */
using System;

namespace Quicker.Public.Annotations
{
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
  public sealed class AspMvcActionSelectorAttribute : Attribute { }
}
