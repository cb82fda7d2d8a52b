using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using log4net;
using Quicker.Domain.Actions.X;

namespace Quicker.Utilities
{
    public static class AppHelper
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set by the app start once the WPF application runs. Without it, messages only go to the
        /// log (tests run the services under Mono, which has no WPF).
        /// </summary>
        public static bool UiAvailable { get; set; }

        /// <summary>
        /// Shows a warning; a modal one waits for the user, otherwise the caller goes on at once.
        /// </summary>
        public static void ShowWarning(string message, bool modal = true)
        {
            _logger.Warn(message);
            if (UiAvailable) ShowMessage(message, "警告", true, modal);
        }

        public static void ShowInformation(string message, bool modal = true)
        {
            _logger.Info(message);
            if (UiAvailable) ShowMessage(message, "提示", false, modal);
        }

        private static void ShowMessage(string message, string caption, bool warning, bool modal)
        {
            var icon = warning ? MessageBoxImage.Warning : MessageBoxImage.Information;
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null) return;
            if (modal)
            {
                dispatcher.Invoke(() => MessageBox.Show(message, caption, MessageBoxButton.OK, icon));
            }
            else
            {
                dispatcher.BeginInvoke(new Action(() => MessageBox.Show(message, caption, MessageBoxButton.OK, icon)));
            }
        }

        public static bool Confirm(string message, MessageBoxImage icon = MessageBoxImage.Warning)
        {
            return RunOnUi(() => MessageBox.Show(message, "请确认", MessageBoxButton.YesNo, icon)) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Runs the action on the UI thread: at once when already there, else queued (async) or
        /// waited for.
        /// </summary>
        public static void RunOnUiThread(bool async, Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else if (async)
            {
                dispatcher.BeginInvoke(action, priority);
            }
            else
            {
                dispatcher.Invoke(action, priority);
            }
        }

        private static T RunOnUi<T>(Func<T> func)
        {
            var dispatcher = Application.Current?.Dispatcher;
            return dispatcher == null || dispatcher.CheckAccess() ? func() : dispatcher.Invoke(func);
        }

        /// <summary>
        /// Adds a menu item (at insertIndex, or at the end) and returns it; icon is an image
        /// path or URI, empty for none.
        /// </summary>
        public static MenuItem AddMenuItem(ItemCollection items, string header, string toolTip, string icon,
            RoutedEventHandler onClick, int insertIndex = -1)
        {
            var menuItem = new MenuItem { Header = header };
            if (!string.IsNullOrEmpty(toolTip)) menuItem.ToolTip = toolTip;
            if (!string.IsNullOrEmpty(icon))
            {
                menuItem.Icon = new Image
                {
                    Source = new BitmapImage(new Uri(icon, UriKind.RelativeOrAbsolute)),
                    Width = 16,
                    Height = 16
                };
            }
            if (onClick != null) menuItem.Click += onClick;
            if (insertIndex >= 0 && insertIndex <= items.Count)
            {
                items.Insert(insertIndex, menuItem);
            }
            else
            {
                items.Add(menuItem);
            }
            return menuItem;
        }

        /// <summary>
        /// True when the box holds an integer within min..max.
        /// </summary>
        public static bool ValidateNumberInput(TextBox textBox, int min, int max)
        {
            return int.TryParse(textBox.Text?.Trim(), out var value) && value >= min && value <= max;
        }

        /// <summary>
        /// The index of the first context button; global buttons count from 0.
        /// </summary>
        public const int ContextButtonIndexStart = 100;

        /// <summary>
        /// Lays out rows x cols toggle buttons of the panel on the canvas, row by row, size
        /// apart plus margin, each with its index as Tag (global buttons from 0, context ones
        /// from ContextButtonIndexStart), adds them to buttons by index and passes each to init.
        /// A button's background is the inherited ActionButton.InvalidButtonColor.
        /// </summary>
        public static void CreateToggleButtonsOnCanvas(Canvas canvas, int rows, int cols, bool isGlobal, double size,
            double margin, IDictionary<int, ToggleButton> buttons, Action<ToggleButton> init)
        {
            var start = isGlobal ? 0 : ContextButtonIndexStart;
            for (var row = 0; row < rows; row++)
            {
                for (var col = 0; col < cols; col++)
                {
                    var index = start + row * cols + col;
                    var button = new ToggleButton { Width = size, Height = size, Tag = index };
                    button.SetBinding(Control.BackgroundProperty, new Binding
                    {
                        Path = new PropertyPath(View.Controls.ActionButton.InvalidButtonColorProperty),
                        RelativeSource = RelativeSource.Self
                    });
                    Canvas.SetLeft(button, margin + col * (size + margin));
                    Canvas.SetTop(button, margin + row * (size + margin));
                    canvas.Children.Add(button);
                    buttons[index] = button;
                    init?.Invoke(button);
                }
            }
        }

        public static string GetAppExePath()
        {
            return (Assembly.GetEntryAssembly() ?? typeof(AppHelper).Assembly).Location;
        }

        public static string GetCurrAppVersion()
        {
            return typeof(AppHelper).Assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// The version the app reports to the web API.
        /// </summary>
        public static string GetSoftVersion()
        {
            return GetCurrAppVersion();
        }

        /// <summary>
        /// Opens a URL or file with its associated program; a failure is shown as a warning.
        /// </summary>
        public static bool TryOpenUrlOrFile(string urlOrFile)
        {
            if (string.IsNullOrWhiteSpace(urlOrFile)) return false;
            try
            {
                Process.Start(new ProcessStartInfo(urlOrFile.Trim()) { UseShellExecute = true });
                return true;
            }
            catch (Exception ex)
            {
                ShowWarning("打开失败：" + urlOrFile + "\n" + ex.Message, false);
                return false;
            }
        }

        /// <summary>
        /// An image built into the app, by its path in the project ("/Assets/var.png").
        /// </summary>
        public static ImageSource GetResourceImage(string path)
        {
            return new BitmapImage(new Uri("pack://application:,,,/Quicker;component" + path, UriKind.Absolute));
        }

        /// <summary>
        /// A 16x16 square in the colour of the variable type.
        /// </summary>
        public static ImageSource GetVarTypeIcon(VarType type)
        {
            Color color = type == VarType.Text ? Colors.SteelBlue
                : type == VarType.Boolean ? Colors.SeaGreen
                : type == VarType.Enum ? Colors.DarkOrange
                : type == VarType.Form ? Colors.MediumPurple
                : Colors.Gray;
            var image = new DrawingImage(new GeometryDrawing(new SolidColorBrush(color), null,
                new RectangleGeometry(new Rect(0, 0, 16, 16), 3, 3)));
            image.Freeze();
            return image;
        }
    }
}
