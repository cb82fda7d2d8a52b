using System;

namespace Quicker.Public.Annotations
{
  /// <summary>
  /// How a member affects the content of a collection (see <see cref="CollectionAccessAttribute"/>).
  /// </summary>
  [Flags]
  public enum CollectionAccessType
  {
    None = 0,
    Read = 1,
    ModifyExistingContent = 2,
    UpdatedContent = ModifyExistingContent | 4
  }
}
