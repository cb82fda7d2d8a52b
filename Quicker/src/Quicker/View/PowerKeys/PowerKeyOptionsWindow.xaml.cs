/*
 * Code-behind for a WPF options window that only loads its XAML-defined content.
 */
using System.Windows;

namespace Quicker.View.PowerKeys
{
    /// <summary>
    /// PowerKeyOptionsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PowerKeyOptionsWindow : Window
    {
        public PowerKeyOptionsWindow()
        {
            InitializeComponent();
        }
    }
}
