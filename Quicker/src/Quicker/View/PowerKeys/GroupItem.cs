namespace Quicker.View.PowerKeys
{
    /// <summary>
    /// A group tab: the group's name (or a reserved name for all / not grouped) and its title.
    /// </summary>
    public class GroupItem
    {
        public string Group { get; set; }

        public string Title { get; set; }
    }
}
