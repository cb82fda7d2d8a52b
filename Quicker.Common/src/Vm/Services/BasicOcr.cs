using System.Collections.Generic;

namespace Quicker.Common.Vm.Services
{
    /// <summary>
    /// Asks the server to sign an OCR request for a provider.
    /// </summary>
    public class BasicOcrVm
    {
        public string Provider { get; set; }
        public Dictionary<string, string> Params { get; set; }
    }

    public class BasicOcrRtn
    {
        /// <summary>
        /// The authorization header value of the signed request.
        /// </summary>
        public string Authorization { get; set; }
    }
}
