/*
 * Data-free marker attribute that may be placed only on parameters.
 */
using System;

namespace Quicker.Public.Annotations
{
   [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class InstantHandleAttribute : Attribute {}
}
