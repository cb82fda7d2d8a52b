using LantaVio.Domain;
using System;
using System.Collections.Generic;

namespace LantaVio.Runner
{
    internal class CadCommandRunner : ICommandRunner
    {
        private static IDictionary<string, string> _versionDict = new Dictionary<string, string>
        {
            {"2023","24.2" },
            {"2022","24.1" },
            {"2021","24" },
            {"2020","23.1" },
            {"2019","23" },
            {"2018","22" },
            {"2017","21" },
            {"2016","20.1" },
            {"2015","20" },
            {"2014","19.1" },
            {"2013","19" },
            {"2012","18.2" },
            {"2011","18.1" },
            {"2010","18" },
        };

        public void Prepare(Command command)
        {
        }

        public Response RunCommand(Command command)
        {
            var progId = "AutoCAD.Application";
            var version = "";
            if (command.Params?.ContainsKey("version") ?? false)
            {
                var versionStr = command.Params["version"];
                if (_versionDict.ContainsKey(versionStr))
                {
                    version = _versionDict[versionStr];
                }
            }
            if (!string.IsNullOrEmpty(version))
            {
                progId += "." + version;
            }

            dynamic app = System.Runtime.InteropServices.Marshal.GetActiveObject(progId);
            if (app == null)
            {
                throw new InvalidOperationException("无法连接到AutoCAD，请检查是否已开启。progId=" + progId);
            }

            app.ActiveDocument.SendCommand(command.Data);

            return new Response { IsSuccess = true };
        }
    }
}
