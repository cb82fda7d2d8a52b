using System;
using Newtonsoft.Json;
using Quicker.Common.Vm.Expression;
using Quicker.Domain.Actions.X;

// Writes an ExpressionOutputParam to JSON and reads it back.
namespace Quicker.Common.Example
{
    static class Program
    {
        static void Main()
        {
            // Description holds non-ASCII text, which Json.NET writes unescaped by default.
            var param = new ExpressionOutputParam { SuggestVarName = "total", VarType = VarType.Text, OutputCSharpType = "System.String", Description = "合计" };
            var json = JsonConvert.SerializeObject(param);
            Console.WriteLine("JSON: " + json);
            var back = JsonConvert.DeserializeObject<ExpressionOutputParam>(json);
            // The read-back values print in the same order, to compare with the JSON written
            // above.
            Console.WriteLine($"Read back: {back.SuggestVarName} {back.VarType} {back.OutputCSharpType} {back.Description}");
        }
    }
}
