namespace Quicker.Domain.Entities
{
    /// <summary>
    /// A program file to choose.
    /// </summary>
    public class WinAppItem
    {
        public string FullPath { get; set; }
    }
}
