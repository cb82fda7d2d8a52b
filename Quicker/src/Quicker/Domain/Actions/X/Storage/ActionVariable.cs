namespace Quicker.Domain.Actions.X.Storage
{
    /// <summary>
    /// A variable of an action.
    /// </summary>
    public class ActionVariable
    {
        public string Key { get; set; }

        public VarType Type { get; set; }

        public string Desc { get; set; }
    }
}
