namespace Quicker.View.PowerKeys
{
    /// <summary>
    /// A leader key in the key list: its virtual key code and readable name.
    /// </summary>
    public class KeyItem
    {
        public int Key { get; set; }

        public string Name { get; set; }
    }
}
