namespace Quicker.Domain.Entities
{
    /// <summary>
    /// One choice of an enum parameter: the stored value and the text shown for it.
    /// </summary>
    public class SelectionItem
    {
        public string Value { get; set; }

        public string Title { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Title) ? Value : Title;
        }
    }
}
