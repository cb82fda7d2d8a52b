using System;

namespace Quicker.Common.Vm.Backup
{
    /// <summary>
    /// One saved copy of a user object (an action...), with its data as JSON.
    /// </summary>
    public class BackupItemVm
    {
        public UserObjectType ObjectType { get; set; }
        public string ObjectId { get; set; }
        public DateTime CreateTimeUtc { get; set; }
        public string DisplayName { get; set; }
        public string ObjectIcon { get; set; }
        public string UserNote { get; set; }
        public string SystemNote { get; set; }
        public bool IsManualSave { get; set; }
        public string QuickerVersion { get; set; }
        public string MachineName { get; set; }
        /// <summary>
        /// Null: kept for ever.
        /// </summary>
        public DateTime? ExpireTimeUtc { get; set; }
        public string Data { get; set; }
    }

    /// <summary>
    /// A backup in a list, without its data.
    /// </summary>
    public class BackupItemListDto
    {
        public long Id { get; set; }
        public UserObjectType ObjectType { get; set; }
        public string ObjectId { get; set; }
        public DateTime CreateTimeUtc { get; set; }
        public string DisplayName { get; set; }
        public string ObjectIcon { get; set; }
        public string UserNote { get; set; }
        public string SystemNote { get; set; }
        public bool IsManualSave { get; set; }
        public string QuickerVersion { get; set; }
        public string MachineName { get; set; }
        public DateTime? ExpireTimeUtc { get; set; }
    }

    public class BackupItemDetailDto : BackupItemListDto
    {
        public string Data { get; set; }
    }
}
