using System;

namespace Quicker.Common.Vm.Skin
{
    /// <summary>
    /// What an uploaded user file is for.
    /// </summary>
    public enum UserFileType
    {
        SkinImage
    }

    public class ShareSkinVm
    {
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The skin as JSON.
        /// </summary>
        public string Data { get; set; }
    }

    public class GetSkinDto : ShareSkinVm
    {
        public Guid Id { get; set; }
        public string UserName { get; set; }
        public DateTime CreateTimeUtc { get; set; }
    }
}
