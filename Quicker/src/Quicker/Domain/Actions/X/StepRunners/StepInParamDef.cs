using System.Collections.Generic;
using Quicker.Domain.Entities;

namespace Quicker.Domain.Actions.X.StepRunners
{
    /// <summary>
    /// The definition of one input parameter of a step type.
    /// </summary>
    public class StepInParamDef
    {
        public string Key { get; set; }

        public string Name { get; set; }

        public VarType Type { get; set; }

        public ParamVariableMode VariableMode { get; set; }

        public object DefaultValue { get; set; }

        public bool IsMultiLine { get; set; }

        /// <summary>
        /// The values an enum parameter offers.
        /// </summary>
        public List<SelectionItem> SelectionItems { get; set; }

        /// <summary>
        /// An enum parameter also takes values typed in that are not in its list.
        /// </summary>
        public bool AllowInput { get; set; }
    }
}
