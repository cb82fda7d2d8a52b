namespace Quicker.Domain.Actions.X
{
    /// <summary>
    /// The type of an action variable.
    /// </summary>
    public enum VarType
    {
        Text,
        Boolean,
        Enum,
        Form,
        NA,
        CreateVar
    }
}
