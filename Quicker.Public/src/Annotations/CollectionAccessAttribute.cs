using System;

namespace Quicker.Public.Annotations
{
  /// <summary>
  /// Indicates how the method or constructor invocation affects the content of the collection
  /// </summary>
  [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property)]
  public sealed class CollectionAccessAttribute : Attribute
  {
    /// <summary>
    /// Stores the access type unchecked. It applies to constructors, methods and properties.
    /// </summary>
    public CollectionAccessAttribute(CollectionAccessType collectionAccessType)
    {
      CollectionAccessType = collectionAccessType;
    }
    public CollectionAccessType CollectionAccessType { get; private set; }
  }
}
