/*
 * Method-only marker attribute with an empty public constructor and no stored data.
 */
using System;

namespace Quicker.Public.Annotations
{
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class SourceTemplateAttribute : Attribute
  {
    public SourceTemplateAttribute()
    {
    }
  }
}
