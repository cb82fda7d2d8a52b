// Replaces CS-Script (CSScriptLibrary), which no package registry serves: only the members that
// LantaVio's CSharpRunner calls. It compiles C# for real through System.CodeDom.Compiler (under
// Mono: Mono's C# compiler) into an assembly file in the temp folder.
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.CSharp;

namespace CSScriptLibrary
{
    public enum EvaluatorEngine
    {
        CodeDom
    }

    public class EvaluatorConfig
    {
        public EvaluatorEngine Engine { get; set; } = EvaluatorEngine.CodeDom;
    }

    public delegate T MethodDelegate<T>(params object[] paramters);

    public static class CSScript
    {
        /// <summary>Reuse, within this process, the assembly already compiled from the same code and references.</summary>
        public static bool CacheEnabled { get; set; }

        /// <summary>Remember the file each compiled assembly was written to (see AppDomainHelper.GetOriginalLocation).</summary>
        public static bool EnableScriptLocationReflection { get; set; }

        public static EvaluatorConfig EvaluatorConfig { get; } = new EvaluatorConfig();

        /// <summary>A new evaluator on each call, with the engine chosen in EvaluatorConfig.</summary>
        public static CodeDomEvaluator Evaluator => new CodeDomEvaluator();

        internal static readonly ConcurrentDictionary<string, Assembly> Compiled = new ConcurrentDictionary<string, Assembly>();
        internal static readonly ConcurrentDictionary<Assembly, string> Locations = new ConcurrentDictionary<Assembly, string>();
    }

    public class CodeDomEvaluator
    {
        private readonly List<string> _references = new List<string>();

        public CodeDomEvaluator ReferenceAssemblyOf<T>() => ReferenceAssembly(typeof(T).Assembly);

        public CodeDomEvaluator ReferenceAssembly(Assembly assembly)
        {
            var location = AppDomainHelper.GetOriginalLocation(assembly);
            if (string.IsNullOrEmpty(location))
                throw new ArgumentException("The assembly has no file to reference: " + assembly.FullName);
            if (!_references.Contains(location))
                _references.Add(location);
            // An assembly built against .NET Standard needs its facade beside it to compile against.
            if (assembly.GetReferencedAssemblies().Any(n => n.Name == "netstandard"))
                ReferenceAssemblyByName("netstandard");
            return this;
        }

        /// <summary>Finds the assembly by name (loaded, in the GAC or among the framework facades).</summary>
        public CodeDomEvaluator ReferenceAssemblyByName(string name)
        {
            var assembly = FindAssembly(name);
            if (assembly == null)
                throw new FileNotFoundException("Cannot find the assembly " + name, name);
            return ReferenceAssembly(assembly);
        }

        /// <summary>
        /// For each using directive of the code, references the loaded assemblies that hold types of
        /// that namespace, else the assembly named after it (A.B.C, A.B or A).
        /// </summary>
        public CodeDomEvaluator ReferenceAssembliesFromCode(string code)
        {
            foreach (Match m in Regex.Matches(code ?? "", @"^\s*using\s+([\w\.]+)\s*;", RegexOptions.Multiline))
            {
                var ns = m.Groups[1].Value;
                var holders = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && HasNamespace(a, ns)).ToList();
                for (; holders.Count == 0 && ns.Length > 0; ns = ns.Contains(".") ? ns.Substring(0, ns.LastIndexOf('.')) : "")
                {
                    var assembly = FindAssembly(ns);
                    if (assembly != null)
                        holders.Add(assembly);
                }
                holders.ForEach(a => ReferenceAssembly(a));
            }
            return this;
        }

        private static bool HasNamespace(Assembly assembly, string ns)
        {
            try
            {
                return assembly.GetExportedTypes().Any(t => t.Namespace == ns);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Compiles one or more methods (with leading using directives) into a static class and
        /// returns the loaded assembly.
        /// </summary>
        public Assembly CompileMethod(string code)
        {
            var key = string.Join("|", _references) + "\n" + code;
            if (CSScript.CacheEnabled && CSScript.Compiled.TryGetValue(key, out var cached))
                return cached;

            var usings = new StringBuilder();
            var body = Regex.Replace(code, @"\A(\s*using\s+[\w\.\s=]+;)+", m => { usings.Append(m.Value); return ""; });
            var source = usings + Environment.NewLine + "public static class Script" + Environment.NewLine + "{" + Environment.NewLine + body + Environment.NewLine + "}";

            var dir = Path.Combine(Path.GetTempPath(), "CSSCRIPT");
            Directory.CreateDirectory(dir);
            var parameters = new CompilerParameters(_references.ToArray(), Path.Combine(dir, Guid.NewGuid().ToString("N") + ".dll"))
            {
                GenerateInMemory = false,
                GenerateExecutable = false,
            };
            CompilerResults results;
            using (var provider = new CSharpCodeProvider())
                results = provider.CompileAssemblyFromSource(parameters, source);
            var errors = results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).ToList();
            if (errors.Count > 0)
                throw new CompilerException(string.Join(Environment.NewLine, errors.Select(e => $"({e.Line},{e.Column}): error {e.ErrorNumber}: {e.ErrorText}")));

            var assembly = Assembly.LoadFrom(results.PathToAssembly);
            if (CSScript.EnableScriptLocationReflection)
                CSScript.Locations[assembly] = results.PathToAssembly;
            if (CSScript.CacheEnabled)
                CSScript.Compiled[key] = assembly;
            return assembly;
        }

        private static Assembly FindAssembly(string name)
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
            if (loaded != null)
                return loaded;
            try
            {
#pragma warning disable 618
                var assembly = Assembly.LoadWithPartialName(name);
#pragma warning restore 618
                if (assembly != null)
                    return assembly;
            }
            catch (Exception) { }
            var facade = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "Facades", name + ".dll");
            return File.Exists(facade) ? Assembly.LoadFrom(facade) : null;
        }
    }

    public class CompilerException : ApplicationException
    {
        public CompilerException(string message) : base(message) { }
    }

    public static class AssemblyExtensions
    {
        /// <summary>
        /// The static method named "Class.Method" ("*" for any class) whose parameters take the
        /// given sample arguments, as a delegate; null when there is none.
        /// </summary>
        public static MethodDelegate<T> GetStaticMethod<T>(this Assembly assembly, string methodName, params object[] args)
        {
            args = args ?? new object[] { null };
            var dot = methodName.LastIndexOf('.');
            var typeName = dot < 0 ? "*" : methodName.Substring(0, dot);
            var name = methodName.Substring(dot + 1);
            var method = assembly.GetTypes()
                .Where(t => typeName == "*" || t.FullName == typeName || t.Name == typeName)
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .FirstOrDefault(m => m.Name == name && Accepts(m.GetParameters(), args));
            if (method == null)
                return null;
            return callArgs =>
            {
                try
                {
                    return (T)method.Invoke(null, callArgs);
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }
            };
        }

        private static bool Accepts(ParameterInfo[] parameters, object[] args) =>
            parameters.Length == args.Length
            && parameters.Zip(args, (p, a) => a == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(a)).All(ok => ok);
    }

    public static class AppDomainHelper
    {
        /// <summary>The file the assembly was compiled to or loaded from.</summary>
        public static string GetOriginalLocation(Assembly assembly) =>
            CSScript.Locations.TryGetValue(assembly, out var location) ? location : assembly.Location;
    }
}
