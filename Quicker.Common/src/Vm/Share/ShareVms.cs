using System;
using System.Collections.Generic;
using Quicker.Common.Entities;

namespace Quicker.Common.Vm.Share
{
    /// <summary>
    /// An action (or sub-program) to share. Sharing the same action again adds a revision.
    /// </summary>
    public class SharedActionVm
    {
        public string ActionId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public string Exe { get; set; }
        public string Tags { get; set; }
        /// <summary>
        /// The action as JSON.
        /// </summary>
        public string Data { get; set; }
    }

    public class SharedActionListDto
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public string Exe { get; set; }
        public string Tags { get; set; }
        public string UserName { get; set; }
        public int Revision { get; set; }
        public int VoteCount { get; set; }
        public bool IsVerified { get; set; }
        public DateTime UpdateTimeUtc { get; set; }
    }

    public class SharedActionDto : SharedActionListDto
    {
        public string ActionId { get; set; }
        public string Url { get; set; }
        public string Data { get; set; }
    }

    public class SharedActionVoteVm
    {
        public Guid SharedActionId { get; set; }
    }

    /// <summary>
    /// The review of a shared action.
    /// </summary>
    public class ActionVerifyVm
    {
        public Guid SharedActionId { get; set; }
        public bool IsVerified { get; set; }
        public string Note { get; set; }
    }

    /// <summary>
    /// Id and link of a shared package.
    /// </summary>
    public class ShareObjectResult
    {
        public Guid Id { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// Key combinations of one leader key, shared as a package.
    /// </summary>
    public class SharePowerKeyVm
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public int Key { get; set; }
        public bool KeepOriginKeyFunc { get; set; }
        /// <summary>
        /// The key combinations as JSON.
        /// </summary>
        public string Data { get; set; }
    }

    public class SharedPowerKeyDto : SharePowerKeyVm
    {
        public Guid Id { get; set; }
        public string UserName { get; set; }
        public DateTime ShareTimeUtc { get; set; }
    }

    public class ShareTextCommandsVm
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public IList<TextCommand> Commands { get; set; }
    }

    public class SharedTextCommandPackageDto : ShareTextCommandsVm
    {
        public Guid Id { get; set; }
        public string UserName { get; set; }
        public DateTime ShareTimeUtc { get; set; }
    }
}
