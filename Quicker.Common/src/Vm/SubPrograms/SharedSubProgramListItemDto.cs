using System;

namespace Quicker.Common.Vm.SubPrograms
{
    public class SharedSubProgramListItemDto
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string UserName { get; set; }
        public int Revision { get; set; }
        public DateTime UpdateTimeUtc { get; set; }
    }
}
