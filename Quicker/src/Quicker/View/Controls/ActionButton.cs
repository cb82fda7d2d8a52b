using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Quicker.View.Controls
{
    /// <summary>
    /// A button of the panel.
    /// </summary>
    public class ActionButton : Button
    {
        /// <summary>
        /// The background of buttons that hold no action; set on a container, its buttons inherit it.
        /// </summary>
        public static readonly DependencyProperty InvalidButtonColorProperty = DependencyProperty.RegisterAttached(
            "InvalidButtonColor", typeof(Brush), typeof(ActionButton),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
    }
}
