namespace Quicker.Domain.Actions.X.Storage
{
    /// <summary>
    /// The stored value of one input parameter of a step: a variable's key, or (without one) a
    /// fixed value.
    /// </summary>
    public class ActionStepParam
    {
        public string VarKey { get; set; }

        public string Value { get; set; }
    }
}
