using System;

namespace Quicker.Domain.Actions.X.Variables
{
    public static class VariableHelper
    {
        /// <summary>
        /// Whether a value of type from may go into a parameter or variable of type to: the same
        /// type, any value as text, and text as an enum value (enum values are kept as text). The
        /// markers NA and CreateVar are no value types.
        /// </summary>
        public static bool IsAssignable(VarType from, VarType to)
        {
            if (from == VarType.NA || from == VarType.CreateVar || to == VarType.NA || to == VarType.CreateVar)
            {
                return false;
            }

            return from == to || to == VarType.Text || (from == VarType.Text && to == VarType.Enum);
        }

        /// <summary>
        /// Converts a stored text to a value of the type: booleans from 1/0, true/false, yes/no
        /// (any case); text, enum and form values stay text.
        /// </summary>
        public static object ConvertToType(VarType type, string value)
        {
            switch (type)
            {
                case VarType.Text:
                case VarType.Enum:
                case VarType.Form:
                    return value;
                case VarType.Boolean:
                    switch ((value ?? "").Trim().ToLowerInvariant())
                    {
                        case "1":
                        case "true":
                        case "yes":
                            return true;
                        case "0":
                        case "false":
                        case "no":
                            return false;
                    }
                    throw new FormatException($"“{value}”不是有效的布尔值");
                default:
                    throw new NotSupportedException($"不能转换为{type}类型");
            }
        }
    }
}
