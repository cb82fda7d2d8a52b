using Bindings;
using CommandHandling;
using LantaVio.Domain;
using LantaVio.Runner.Office;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Quicker.Tests.LantaVio
{
    public class CommandHandlerTests
    {
        private static Command CSharp(string code, string paramValue = "abc", string references = "", string enableCache = "0") => new Command
        {
            Runner = "csharp",
            Data = code,
            Params = new Dictionary<string, string> { ["paramValue"] = paramValue, ["references"] = references, ["enableCache"] = enableCache },
            Serial = 7
        };

        private static Response Process(Command command) => new CommandHandler().Process(command);

        [Fact]
        public void CSharpSnippetRunsWithParamValue()
        {
            var r = Process(CSharp("using System.Linq;\nstatic string Exec(string paramValue) { return new string(paramValue.Reverse().ToArray()); }"));
            Assert.Equal((true, 7, "cba"), (r.IsSuccess, r.Serial, r.Data));
        }

        [Fact]
        public void ThrowingSnippetGivesFailedResponseWithItsMessage()
        {
            var r = Process(CSharp("static string Exec(string paramValue) { throw new System.ArgumentException(\"坏参数 \" + paramValue); }"));
            Assert.Equal((false, 7, "坏参数 abc"), (r.IsSuccess, r.Serial, r.Message));
            Assert.Contains("Exec", r.StackTrace);
        }

        [Fact]
        public void SnippetWithoutExecOrNotCompilingFails()
        {
            var noExec = Process(CSharp("static string Run(string paramValue) { return paramValue; }"));
            Assert.Equal((false, "方法未找到：static string Exec(string paramValue) "), (noExec.IsSuccess, noExec.Message));
            var broken = Process(CSharp("static string Exec(string paramValue) { return paramValue + ; }"));
            Assert.False(broken.IsSuccess);
            Assert.Contains("CS1525", broken.Message);
        }

        [Fact]
        public void ReferencesLinesAreLoaded()
        {
            var code = "static string Exec(string paramValue) { return Newtonsoft.Json.JsonConvert.SerializeObject(new[] { paramValue }); }";
            Assert.False(Process(CSharp(code)).IsSuccess);
            var refs = "\r\n " + typeof(JsonConvert).Assembly.Location + " \r\n";
            var r = Process(CSharp(code, references: refs));
            Assert.Equal((true, "[\"abc\"]"), (r.IsSuccess, r.Data));
        }

        [Fact]
        public void UnknownRunnerAndComRunnersGiveFailedResponses()
        {
            var unknown = Process(new Command { Runner = "python", Serial = 3 });
            Assert.Equal((false, 3, "未知的运行期：python"), (unknown.IsSuccess, unknown.Serial, unknown.Message));

            // No COM here: each answers with the error instead of crashing.
            foreach (var c in new[]
            {
                new Command { Runner = "adobe", SubTarget = "Photoshop.Application", Operation = "dojavascript", Data = "alert(1)", Serial = 4 },
                new Command { Runner = "cad", Data = "LINE ", Params = new Dictionary<string, string> { ["version"] = "2021" }, Serial = 5 },
                new Command { Runner = "cad", Data = "LINE ", Serial = 6 },
                new Command { Runner = "rhino", Data = "_Line", Serial = 8 },
            })
            {
                var r = Process(c);
                Assert.Equal((false, c.Serial), (r.IsSuccess, r.Serial));
                Assert.False(string.IsNullOrEmpty(r.Message));
                Assert.Contains("CommandRunner", r.StackTrace);
            }
        }

        [Fact]
        public void CachedAssemblyIsReusedBySecondProcess()
        {
            var tag = Guid.NewGuid().ToString("N");
            var line = JsonConvert.SerializeObject(CSharp("static string Exec(string paramValue) { return paramValue + \"" + tag + "\"; }", enableCache: "1"));
            var exe = new Uri(typeof(CommandHandler).Assembly.CodeBase).LocalPath;
            (string output, string log) Run()
            {
                var psi = new ProcessStartInfo("mono", "\"" + exe + "\"")
                {
                    UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                    StandardOutputEncoding = Encoding.UTF8, StandardErrorEncoding = Encoding.UTF8
                };
                using (var p = System.Diagnostics.Process.Start(psi))
                {
                    var err = p.StandardError.ReadToEndAsync();
                    var input = new StreamWriter(p.StandardInput.BaseStream, new UTF8Encoding(false));
                    input.Write(line + "\n\n" + line + "\n");
                    input.Close();
                    var output = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    return (output, err.Result);
                }
            }

            var expected = JsonConvert.SerializeObject(new Response { IsSuccess = true, Serial = 7, Data = "abc" + tag });
            var first = Run();
            Assert.Equal(expected + "\n" + expected + "\n", first.output.Replace("\r", ""));
            Assert.Contains("保存assembly缓存", first.log);
            Assert.DoesNotContain("从缓存读取assembly", first.log);
            var cached = first.log.Split(new[] { "保存assembly缓存：" }, StringSplitOptions.None)[1].Split('\n')[0].Trim();
            try
            {
                var second = Run();
                Assert.Equal(first.output, second.output);
                Assert.Contains("从缓存读取assembly：" + cached, second.log);
                Assert.DoesNotContain("保存assembly缓存", second.log);
            }
            finally
            {
                File.Delete(cached);
            }
        }

        [Fact]
        public void MemberNodeQueryKindsLines()
        {
            var nodes = MemberNode.Query("Namespace N\nClass C\nSub Foo(a As Integer)\nDim x\nDim y As Long");
            Assert.Equal(new[] { (MemberNodeType.Namespace, "N"), (MemberNodeType.Class, "C"), (MemberNodeType.Proc, "Foo a As Integer"), (MemberNodeType.Field, "y As Long") },
                nodes.Select(n => (n.NodeType, n.Name)));
            // Public members are flagged, in any case.
            Assert.Equal(new[] { true, false }, MemberNode.Query("public void Bar()\nSub Baz()").Select(n => n.IsPublic));

            // A procedure line with no name gives a node that lookups pass over.
            var module = new MemberNode { Children = MemberNode.Query("Sub ()\nSub Foo()") };
            Assert.Equal("Foo", module["Foo"].Name);
            Assert.Equal("Foo", new MemberNode { Children = MemberNode.Query("Sub Foo()") }.ResolveNode(module).Name);
        }
    }
}
