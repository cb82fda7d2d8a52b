namespace Quicker.Common
{
    /// <summary>
    /// The answer of every web API call: success flag, message for the user, and the data.
    /// </summary>
    public class ApiResult<T>
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }
}
