namespace Quicker.Domain.Actions.Runtime
{
    /// <summary>
    /// How an action run was started.
    /// </summary>
    public enum ActionTrigger
    {
        Unknown = 0,
        Click,
        Hotkey,
        Search,
        Extern,
    }

    /// <summary>
    /// One run of an action: its input and what happened.
    /// </summary>
    public class ActionContext
    {
        public string ActionId { get; set; }
        public string ActionTitle { get; set; }
        public ActionTrigger Trigger { get; set; }
        public string InputValue { get; set; }
        public string ReturnResult { get; set; }
        public bool ReturnError { get; set; }
        public string ErrorMessage { get; set; }

        public void SetError(string message)
        {
            ReturnError = true;
            ErrorMessage = message;
        }
    }
}
