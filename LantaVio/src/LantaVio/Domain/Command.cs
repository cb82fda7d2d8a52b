using System.Collections.Generic;

namespace LantaVio.Domain
{
    /// <summary>
    /// 一条要执行的命令：由 Runner 选择运行器，Serial 原样带回到响应中。
    /// </summary>
    public class Command
    {
        public string Runner { get; set; }

        public string SubTarget { get; set; }

        public string Operation { get; set; }

        public string Data { get; set; }

        public Dictionary<string, string> Params { get; set; }

        public int Serial { get; set; }
    }
}
