using System.Windows;

namespace Quicker.View.PowerKeys
{
    /// <summary>
    /// Asks the user for a text: "multiline" as the input type takes several lines, any other a
    /// single line.
    /// </summary>
    public partial class UserInputWindow : Window
    {
        public UserInputWindow(string inputType, string title, string defaultValue, string description)
        {
            InitializeComponent();
            Title = title;
            LblDescription.Text = description;
            LblDescription.Visibility = string.IsNullOrEmpty(description) ? Visibility.Collapsed : Visibility.Visible;
            TxtValue.Text = defaultValue;
            if (inputType == "multiline")
            {
                TxtValue.AcceptsReturn = true;
                TxtValue.Height = 120;
            }
            Loaded += (s, e) => TxtValue.Focus();
        }

        public string TextValue { get; private set; }

        private void BtnOk_OnClick(object sender, RoutedEventArgs e)
        {
            TextValue = TxtValue.Text;
            DialogResult = true;
        }
    }
}
