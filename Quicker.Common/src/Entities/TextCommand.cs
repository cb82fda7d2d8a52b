using System;

namespace Quicker.Common.Entities
{
    /// <summary>
    /// A text command: typing Command runs or inserts Content.
    /// </summary>
    public class TextCommand
    {
        public Guid Id { get; set; }
        public string Command { get; set; }
        public string Content { get; set; }
        public string Group { get; set; }
        public DateTime CreateTimeUtc { get; set; }
        public DateTime UpdateTimeUtc { get; set; }
    }
}
