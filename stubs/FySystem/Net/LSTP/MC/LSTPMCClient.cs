// Replacement for FySystem's LSTP client (FySystem is served by no registry).
using System.Net.Sockets;
using System.Reflection;

namespace FySystem.Net.LSTP.MC
{
    public class LSTPMCClient
    {
        public LSTPConnection LSTPConnection { get; }

        /// <param name="controllers">The assembly whose controllers answer the server's calls.</param>
        public LSTPMCClient(string host, int port, Assembly controllers)
        {
            this.LSTPConnection = new LSTPConnection(new TcpClient(host, port), (connection, path, body) => LSTPControllerBase.Call(controllers, connection, path, body));
        }
    }
}
