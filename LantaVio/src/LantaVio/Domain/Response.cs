namespace LantaVio.Domain
{
    /// <summary>
    /// 命令的执行结果。
    /// </summary>
    public class Response
    {
        public bool IsSuccess { get; set; }

        public int Serial { get; set; }

        public string Data { get; set; }

        public string Message { get; set; }

        public string StackTrace { get; set; }
    }
}
