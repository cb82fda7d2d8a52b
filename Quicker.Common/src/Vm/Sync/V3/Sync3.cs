using System;
using System.Collections.Generic;
using Quicker.Common.Entities;

namespace Quicker.Common.Vm.Sync.V3
{
    /// <summary>
    /// The profiles changed here since the last sync.
    /// </summary>
    public class SyncVm3
    {
        public DateTime? LastSyncTimeUtc { get; set; }
        public IList<ActionProfile> Profiles { get; set; }
    }

    /// <summary>
    /// The profiles changed on the site since the last sync, and the time of this sync.
    /// </summary>
    public class SyncResult3
    {
        public DateTime SyncTimeUtc { get; set; }
        public IList<ActionProfile> Profiles { get; set; }
    }
}
