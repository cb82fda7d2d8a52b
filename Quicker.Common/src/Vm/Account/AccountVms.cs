using System;
using Quicker.Common.Entities;

namespace Quicker.Common.Vm.Account
{
    /// <summary>
    /// Sign-in by user name and password, or by a token.
    /// </summary>
    public class AuthenticateVm
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Token { get; set; }
        public string SoftVersion { get; set; }
        public string MachineName { get; set; }
        public string OsVersion { get; set; }
        public bool Is64Bit { get; set; }
        public string Channel { get; set; }
    }

    /// <summary>
    /// The signed-in account as the server answers it.
    /// </summary>
    public class AuthenticateResult2
    {
        public string Token { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public bool IsPro { get; set; }
        public DateTime? ProExpireTimeUtc { get; set; }
        public bool IsDemoUser { get; set; }
        public DateTime? DemoEndDate { get; set; }
        /// <summary>
        /// The settings the account last saved to the server.
        /// </summary>
        public UserSettings Settings { get; set; }
    }

    public class RegisterVm
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string VerifyCode { get; set; }
    }

    public class FeedBackVm
    {
        public string Content { get; set; }
        public string Contact { get; set; }
        public string SoftVersion { get; set; }
    }

    public class FeedbackDto
    {
        public Guid Id { get; set; }
        public string UserName { get; set; }
        public string Content { get; set; }
        public string Contact { get; set; }
        public DateTime CreateTimeUtc { get; set; }
    }
}
