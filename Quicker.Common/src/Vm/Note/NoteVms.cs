using System;

namespace Quicker.Common.Vm.Note
{
    /// <summary>
    /// The user's note on one of his objects.
    /// </summary>
    public class UserNoteVm
    {
        public UserObjectType ObjectType { get; set; }
        public string ObjectId { get; set; }
        public string DisplayName { get; set; }
        public string Note { get; set; }
    }

    public class UserNoteDto : UserNoteVm
    {
        public DateTime UpdateTimeUtc { get; set; }
    }
}
