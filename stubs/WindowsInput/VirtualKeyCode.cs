// Replaces the InputSimulator package's WindowsInput.Native.VirtualKeyCode (no registry serves it):
// only the members the main app names, with the standard Win32 virtual-key values.
namespace WindowsInput.Native
{
    public enum VirtualKeyCode
    {
        LBUTTON = 0x01,
        RBUTTON = 0x02,
        MBUTTON = 0x04,
        XBUTTON1 = 0x05,
        XBUTTON2 = 0x06,
        CONTROL = 0x11,
        ESCAPE = 0x1B,
        LCONTROL = 0xA2,
        RCONTROL = 0xA3,
    }
}
