using System;
using System.Collections.Generic;
using Quicker.Common.Entities;

namespace Quicker.Common.Vm.Sync.V4
{
    /// <summary>
    /// The profiles changed here since the last sync (deleted ones with IsDeleted).
    /// </summary>
    public class SyncVm4
    {
        public DateTime? LastSyncTimeUtc { get; set; }
        public IList<ActionProfile> Profiles { get; set; }
    }

    /// <summary>
    /// The profiles changed on the site since the last sync, and the time of this sync.
    /// </summary>
    public class SyncResult4
    {
        public DateTime SyncTimeUtc { get; set; }
        public IList<ActionProfile> Profiles { get; set; }
    }

    /// <summary>
    /// Asks for the site's profiles to replace the local ones (all when ProfileIds is empty).
    /// </summary>
    public class SyncOverwriteVm4
    {
        public IList<string> ProfileIds { get; set; }
    }

    public class SyncOverwriteResult4
    {
        public DateTime SyncTimeUtc { get; set; }
        public IList<ActionProfile> Profiles { get; set; }
    }
}
