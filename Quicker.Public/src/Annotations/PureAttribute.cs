using System;

namespace Quicker.Public.Annotations
{
  /// <summary>
  /// Indicates that a method does not make any observable state changes.
  /// The same as <code>System.Diagnostics.Contracts.PureAttribute</code>
  /// </summary>
  /// <example><code>
  /// [Pure] int Multiply(int x, int y) { return x * y; }
  /// public void Foo() {
  ///   const int a = 2, b = 2;
  ///   Multiply(a, b); // Waring: Return value of pure method is not used
  /// }
  /// </code></example>
   [AttributeUsage(AttributeTargets.Method)]
  public sealed class PureAttribute : Attribute {}
}
