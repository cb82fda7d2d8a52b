namespace Quicker.Common.Entities
{
    /// <summary>
    /// The values of UserSettings.CircleMenuTrigger, numbered as the main app's
    /// KeyButtonCombination (NA, Middle, Right, X1, X2): pressing and moving with the right
    /// button is its Right.
    /// </summary>
    public enum CircleMenuTriggerType
    {
        NA = 0,
        Middle = 1,
        RightPressMove = 2,
        X1 = 3,
        X2 = 4,
    }
}
