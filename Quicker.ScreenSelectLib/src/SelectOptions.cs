namespace Quicker.ScreenSelectLib
{
    /// <summary>
    /// Specify the screen selection options
    /// </summary>
    public class SelectOptions
    {
        /// <summary>
        /// When getting the window rectangle, whether to get the complete window rectangle, the default value is false. False means that the window's invisible borders are not included.
        /// </summary>
        public bool IncludeWindowInvisibleBorder { get; set; }
    }
}
