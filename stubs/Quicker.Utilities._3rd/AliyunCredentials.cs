// Replaces the Aliyun.AliyunCredentials third-party piece (Quicker.Utilities._3rd; no registry
// serves it): the temporary storage/OCR credentials the web API answers, in their plainest form.
using System;

namespace Quicker.Utilities._3rd.Aliyun
{
    public class AliyunCredentials
    {
        public string AccessKeyId { get; set; }
        public string AccessKeySecret { get; set; }
        public string SecurityToken { get; set; }
        public DateTime Expiration { get; set; }
    }
}
