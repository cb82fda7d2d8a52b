using System;
using System.Collections.Generic;

namespace Quicker.Common.Entities
{
    /// <summary>
    /// The actions of one program (or the global ones), as stored on the server.
    /// </summary>
    public class ActionProfile
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ExeName { get; set; }
        public IList<ActionItem> Actions { get; set; }
        public DateTime UpdateTimeUtc { get; set; }
        public bool IsDeleted { get; set; }
    }
}
