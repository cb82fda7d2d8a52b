using CSScriptLibrary;
using LantaVio.Domain;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace LantaVio.Runner
{
    internal class CSharpRunner : ICommandRunner
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private string _code;
        private string _paramValue;
        private string _references;
        private Assembly _assembly;
        private MethodDelegate<string> _exec;
        private bool _enableCache;
        private static IDictionary<string, string> _cachedAssemblyThisTime = new ConcurrentDictionary<string, string>();

        public void Prepare(Command command)
        {
            _code = command.Data;
            _paramValue = command.Params["paramValue"];
            _references = command.Params["references"];
            _enableCache = command.Params.ContainsKey("enableCache") && command.Params["enableCache"]=="1";

            _assembly = GetAssembly(_code, _references);

            _exec = _assembly.GetStaticMethod<string>("*.Exec", _paramValue);
            if (_exec == null)
            {
                throw new Exception("方法未找到：static string Exec(string paramValue) ");
            }
        }

        public Response RunCommand(Command command)
        {
            try
            {
                var execResult = _exec(_paramValue);
                return new Response
                {
                    IsSuccess = true,
                    Serial = command.Serial,
                    Data = execResult
                };
            }
            catch (Exception ex)
            {
                return new Response
                {
                    IsSuccess = false,
                    Serial = command.Serial,
                    Message = ex.Message,
                    StackTrace = ex.StackTrace
                };
            }
        }

        public Assembly GetAssembly(string code, string references)
        {
            string cachedAssemblyFile = null;

            if (_enableCache)
            {
                var fileKey = ComputeMd5Hash(references + code);
                cachedAssemblyFile = Path.Combine(Path.GetTempPath(), "lantavio." + fileKey + ".tmp");
                if (!_cachedAssemblyThisTime.ContainsKey(cachedAssemblyFile))
                {
                    if (File.Exists(cachedAssemblyFile))
                    {
                        _logger.Info("从缓存读取assembly：" + cachedAssemblyFile);
                        return Assembly.LoadFile(cachedAssemblyFile);
                    }
                }
            }

            CSScript.CacheEnabled = true;
            CSScript.EnableScriptLocationReflection = true;
            CSScript.EvaluatorConfig.Engine = EvaluatorEngine.CodeDom;

            var eval = CSScript.Evaluator;
            eval.ReferenceAssemblyOf<string>()
                .ReferenceAssemblyByName("Microsoft.CSharp")
                .ReferenceAssemblyByName("System.Runtime")
                .ReferenceAssembliesFromCode(code);
            if (!string.IsNullOrEmpty(references))
            {
                var refArr = references.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var refAsm in refArr)
                {
                    eval.ReferenceAssembly(Assembly.LoadFrom(refAsm.Trim()));
                }
            }
            var assembly = eval.CompileMethod(code);

            if (_enableCache && cachedAssemblyFile != null && !_cachedAssemblyThisTime.ContainsKey(cachedAssemblyFile))
            {
                var sourceAssemblyFile = AppDomainHelper.GetOriginalLocation(assembly);
                File.Copy(sourceAssemblyFile, cachedAssemblyFile);

                _cachedAssemblyThisTime[cachedAssemblyFile] = "";
                _logger.Info("保存assembly缓存：" + cachedAssemblyFile);
            }

            return assembly;
        }

        public static string ComputeMd5Hash(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return "";
            }
            using (MD5 md5Hash = MD5.Create())
            {
                return GetMd5Hash(md5Hash, input);
            }
        }

        static string GetMd5Hash(MD5 md5Hash, string input)
        {
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("X2", CultureInfo.InvariantCulture));
            }

            return sBuilder.ToString();
        }
    }
}
