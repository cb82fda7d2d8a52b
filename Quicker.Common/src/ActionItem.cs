namespace Quicker.Common
{
    /// <summary>
    /// One stored action of the user. Data holds what the action runs.
    /// </summary>
    public class ActionItem
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
        public string Description { get; set; }
        public string Data { get; set; }
    }
}
