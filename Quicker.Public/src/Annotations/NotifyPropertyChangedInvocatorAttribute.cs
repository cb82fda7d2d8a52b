using System;

namespace Quicker.Public.Annotations
{
  /// <summary>
  /// Indicates that the method raises <c>INotifyPropertyChanged.PropertyChanged</c> for the property named by its argument.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
  {
    public NotifyPropertyChangedInvocatorAttribute() {}
  }
}
