namespace Quicker.View.Controls
{
    /// <summary>
    /// A program as ExeListControl lists it, named by its process name.
    /// </summary>
    public class ExeInfo
    {
        public string Exe { get; set; }

        public override string ToString()
        {
            return Exe;
        }
    }
}
