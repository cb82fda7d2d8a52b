/*
 * Data-free marker attribute that may be placed only on methods.
 */
using System;

namespace Quicker.Public.Annotations
{
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class AssertionMethodAttribute : Attribute
  {
  }
}
