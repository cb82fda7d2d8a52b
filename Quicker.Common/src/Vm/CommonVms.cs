using System;
using System.Collections.Generic;

namespace Quicker.Common.Vm
{
    /// <summary>
    /// Body of the posts whose inputs travel in the query string.
    /// </summary>
    public class EmptyVm
    {
    }

    /// <summary>
    /// Kinds of user objects that backups and notes belong to.
    /// </summary>
    public enum UserObjectType
    {
        ActionItem
    }

    /// <summary>
    /// Moves text commands into a group.
    /// </summary>
    public class UpdateTextCommandGroupVm
    {
        public IList<Guid> IdList { get; set; }
        public string Group { get; set; }
    }

    /// <summary>
    /// The newest version of the program on an update channel.
    /// </summary>
    public class AppVersionInfo
    {
        public string Channel { get; set; }
        public string Version { get; set; }
        public bool HasNewVersion { get; set; }
        public string DownloadUrl { get; set; }
        public string ReleaseNote { get; set; }
    }

    /// <summary>
    /// One session of use of the program, sent to the server for usage statistics.
    /// </summary>
    public class UsageSession
    {
        public Guid SessionId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime LocalTime { get; set; }
        public int ActionRunCount { get; set; }
    }

    /// <summary>
    /// An icon file the user uploaded.
    /// </summary>
    public class IconFileDto
    {
        public Guid Id { get; set; }
        public string FileName { get; set; }
        public string Sha1Hash { get; set; }
        public long Size { get; set; }
        public string Url { get; set; }
        public DateTime CreateTimeUtc { get; set; }
    }

    /// <summary>
    /// Local revisions of installed shared actions, to ask which have newer ones.
    /// </summary>
    public class CheckActionUpdatesVm
    {
        /// <summary>
        /// Shared action id to the revision installed locally.
        /// </summary>
        public IDictionary<Guid, int> Revisions { get; set; }
    }

    public class CheckActionUpdatesDto
    {
        public IList<Share.SharedActionDto> Updates { get; set; }
    }
}
