// Replacement for FySystem's LSTP controllers (FySystem is served by no registry): a call to
// /Controller/Method reaches the public [LSTPApi] method of that LSTPControllerBase subclass.
using FySystem.IO;
using System;
using System.Linq;
using System.Reflection;

namespace FySystem.Net.LSTP.MC
{
    [AttributeUsage(AttributeTargets.Method)]
    public class LSTPApiAttribute : Attribute
    {
    }

    public abstract class LSTPControllerBase
    {
        public LSTPResponse Response { get; } = new LSTPResponse();

        /// <summary>
        /// The connection that made the call.
        /// </summary>
        public LSTPConnection Connection { get; private set; } = null!;

        internal static LSTPResponse Call(Assembly controllers, LSTPConnection connection, string path, CSon body)
        {
            string[] names = path.Trim('/').Split('/');
            Type? type = names.Length != 2 ? null : controllers.GetTypes().FirstOrDefault(t => t.IsSubclassOf(typeof(LSTPControllerBase))
                && (t.Name.Equals(names[0], StringComparison.OrdinalIgnoreCase) || t.Name.Equals(names[0] + "Controller", StringComparison.OrdinalIgnoreCase)));
            MethodInfo? method = type?.GetMethods().FirstOrDefault(m => m.Name.Equals(names[1], StringComparison.OrdinalIgnoreCase) && m.IsDefined(typeof(LSTPApiAttribute)));
            if (method == null)
                return new LSTPResponse { Status = 404, Error = "找不到接口：" + path };

            LSTPControllerBase controller = (LSTPControllerBase)Activator.CreateInstance(type!)!;
            controller.Connection = connection;
            try
            {
                method.Invoke(controller, method.GetParameters().Length == 1 ? new object[] { body } : null);
            }
            catch (TargetInvocationException ex)
            {
                controller.Response.WriteError(500, ex.InnerException!.Message);
            }
            return controller.Response;
        }
    }
}
