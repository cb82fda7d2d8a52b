using System.Collections.Generic;

namespace Quicker.Domain.Forms
{
    /// <summary>
    /// A form shown to the user when a step runs; each field fills one variable.
    /// </summary>
    public class Form
    {
        public string Title { get; set; }

        public List<FormField> Fields { get; set; } = new List<FormField>();
    }

    public class FormField
    {
        /// <summary>
        /// The key of the variable that receives the field's value.
        /// </summary>
        public string VarKey { get; set; }

        public string Label { get; set; }

        public string DefaultValue { get; set; }
    }
}
