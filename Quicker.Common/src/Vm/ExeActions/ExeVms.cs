using System;

namespace Quicker.Common.Vm.ExeActions
{
    /// <summary>
    /// Version information of a program file.
    /// </summary>
    public class ExeFileVersionVm
    {
        public string ExeName { get; set; }
        public string FileVersion { get; set; }
        public string ProductName { get; set; }
        public string FileDescription { get; set; }
        public string CompanyName { get; set; }
    }

    public class ExeFileVersionDto : ExeFileVersionVm
    {
        public Guid Id { get; set; }
        public DateTime UpdateTimeUtc { get; set; }
    }

    /// <summary>
    /// What the server knows about a program: its description and icon.
    /// </summary>
    public class ExeDto
    {
        public string ExeName { get; set; }
        public string ProductName { get; set; }
        public string FileDescription { get; set; }
        public string IconUrl { get; set; }
    }
}
