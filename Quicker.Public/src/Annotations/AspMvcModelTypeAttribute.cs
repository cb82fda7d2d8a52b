/*
 * Data-free marker attribute that can be placed only on parameters.
 */
using System;

namespace Quicker.Public.Annotations
{
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcModelTypeAttribute : Attribute {}
}
