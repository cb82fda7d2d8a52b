/*
 * Plain data holder with settable, unvalidated properties: a suggested variable name, two type
 * descriptions and a description text.
 */
using Quicker.Domain.Actions.X;

namespace Quicker.Common.Vm.Expression
{
    public class ExpressionOutputParam {
        public string SuggestVarName { get; set; }
        public VarType VarType { get; set; }
        public string OutputCSharpType { get; set; }
        public string Description { get; set; }
    }
}
