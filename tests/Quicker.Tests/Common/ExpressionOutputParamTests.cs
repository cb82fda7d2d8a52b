using Newtonsoft.Json;
using Quicker.Common.Vm.Expression;
using Quicker.Domain.Actions.X;
using Xunit;

namespace Quicker.Tests.Common
{
    public class ExpressionOutputParamTests
    {
        [Fact]
        public void WrittenToJsonAndReadBack()
        {
            // The Chinese description checks that non-ASCII text survives the JSON round trip
            // unchanged.
            var p = new ExpressionOutputParam { SuggestVarName = "sum", VarType = VarType.Form, OutputCSharpType = "System.Int32", Description = "和" };
            var back = JsonConvert.DeserializeObject<ExpressionOutputParam>(JsonConvert.SerializeObject(p));
            Assert.Equal(("sum", VarType.Form, "System.Int32", "和"), (back.SuggestVarName, back.VarType, back.OutputCSharpType, back.Description));
        }
    }
}
