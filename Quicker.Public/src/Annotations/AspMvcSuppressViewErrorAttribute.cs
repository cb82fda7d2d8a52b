/*
 * Data-free marker attribute applicable once to a class or a method.
 */
using System;

namespace Quicker.Public.Annotations
{
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
  public sealed class AspMvcSuppressViewErrorAttribute : Attribute {}
}
