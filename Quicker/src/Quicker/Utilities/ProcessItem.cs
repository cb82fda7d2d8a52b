using System.Windows.Media;

namespace Quicker.Utilities
{
    /// <summary>
    /// A running program as a menu lists it: its file, its title and its icon.
    /// </summary>
    public class ProcessItem
    {
        public string ExePath { get; set; }
        public string ExeFileName { get; set; }
        public string Title { get; set; }
        public ImageSource Icon { get; set; }
    }
}
