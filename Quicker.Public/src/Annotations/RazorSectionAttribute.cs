/*
 * Data-free marker attribute for methods or parameters, with no members.
 */
using System;

namespace Quicker.Public.Annotations
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class RazorSectionAttribute : Attribute
    {
    }
}
