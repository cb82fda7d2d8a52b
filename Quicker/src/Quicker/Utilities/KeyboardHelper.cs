using System.Windows.Forms;
using WindowsInput.Native;

namespace Quicker.Utilities
{
    public static class KeyboardHelper
    {
        /// <summary>
        /// The readable name of a virtual key: letters and digits as themselves, mouse buttons in
        /// Chinese as the app shows them, other keys by their Windows Forms name.
        /// </summary>
        public static string GetKeyName(this VirtualKeyCode key)
        {
            switch (key)
            {
                case VirtualKeyCode.LBUTTON: return "鼠标左键";
                case VirtualKeyCode.RBUTTON: return "鼠标右键";
                case VirtualKeyCode.MBUTTON: return "鼠标中键";
                case VirtualKeyCode.XBUTTON1: return "鼠标X1键";
                case VirtualKeyCode.XBUTTON2: return "鼠标X2键";
            }
            var code = (int)key;
            if ((code >= '0' && code <= '9') || (code >= 'A' && code <= 'Z'))
            {
                return ((char)code).ToString();
            }
            return ((Keys)code).ToString();
        }
    }
}
