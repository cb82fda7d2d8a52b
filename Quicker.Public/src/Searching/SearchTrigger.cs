/*
 * One trigger entry: a word, a condition, a note and a weight defaulting to 1.
 */
namespace Quicker.Public.Searching
{
    public class SearchTrigger
    {
        public string TriggerWord { get; set; }
        public string Condition { get; set; }

        public string Note { get; set; }

        public double Weight { get; set; } = 1;
    }
}
