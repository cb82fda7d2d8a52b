namespace Quicker.Domain.PowerMouse
{
    /// <summary>
    /// The mouse button that triggers the circle menu or the gestures; NA for none.
    /// </summary>
    public enum KeyButtonCombination
    {
        NA = 0,
        Middle,
        Right,
        X1,
        X2,
    }
}
