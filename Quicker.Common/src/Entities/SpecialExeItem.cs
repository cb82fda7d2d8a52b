namespace Quicker.Common.Entities
{
    /// <summary>
    /// A program of the block list (UserSettings.SpecialExeList), named by its file name.
    /// </summary>
    public class SpecialExeItem
    {
        public string ExeName { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
    }
}
