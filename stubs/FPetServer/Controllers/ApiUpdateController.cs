// Plain stand-in for the FPet game server: the update check and its files.
using FySystem.IO;
using FySystem.Net.LSTP.MC;
using System.IO;
using System.Linq;

namespace FPetServer.Controllers
{
    public class ApiUpdateController : LSTPControllerBase
    {
        /// <summary>
        /// 版本不同时给出更新文件夹里的文件（相对路径）
        /// </summary>
        [LSTPApi]
        public void CheckUpdate(CSon data)
        {
            CSon body = new CSon(CSon.CSonTypes.Object);
            bool isNew = Store.Version != "" && Store.Version != data["ver"].StringValue;
            body.Add("ver", isNew ? Store.Version : "");
            CSon files = new CSon(CSon.CSonTypes.Array);
            foreach (string file in isNew ? GetFiles() : new string[0])
                files.Add(file);
            body.Add("files", files);
            this.Response.Body = body;
        }

        [LSTPApi]
        public void GetFile(CSon data)
        {
            string? file = data["file"].StringValue;
            if (!GetFiles().Contains(file))
            {
                this.Response.WriteError(1, "没有这个文件：" + file);
                return;
            }
            this.Connection.SendFile(file!, Path.Combine(Store.UpdateDir, file!));
        }

        private static string[] GetFiles()
        {
            return Directory.GetFiles(Store.UpdateDir, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(Store.UpdateDir, f)).ToArray();
        }
    }
}
