namespace Quicker.View.ConfigWindowControls
{
    /// <summary>
    /// A settings control hosted by CommonHostWindow: OK closes the window only when the input is
    /// valid (the control warns the user itself otherwise).
    /// </summary>
    public interface ISettingsControl
    {
        bool ValidateInput();
    }
}
