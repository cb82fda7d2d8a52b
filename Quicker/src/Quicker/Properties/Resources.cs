using System.IO;

namespace Quicker.Properties
{
    /// <summary>
    /// The app's text resources, embedded in the assembly from this folder.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The highlighting definition (XSHD) of parameter texts: {variable} references and the
        /// $= (expression) and $$ (interpolation) prefixes.
        /// </summary>
        internal static string HighlightXshd => Read("Quicker.Properties.HighlightXshd.xshd");

        private static string Read(string name)
        {
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream(name))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
