// Replacement for FySystem's LSTP server (FySystem is served by no registry).
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace FySystem.Net.LSTP.MC
{
    public class LSTPMCServer
    {
        private readonly TcpListener _listener;
        private readonly Assembly _controllers;

        public List<LSTPConnection> Connections { get; } = new List<LSTPConnection>();

        /// <param name="controllers">The assembly whose controllers answer the clients' calls.</param>
        public LSTPMCServer(IPAddress ip, int port, Assembly controllers)
        {
            _listener = new TcpListener(ip, port);
            _controllers = controllers;
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    LSTPConnection connection = new LSTPConnection(_listener.AcceptTcpClient(), (conn, path, body) => LSTPControllerBase.Call(_controllers, conn, path, body));
                    lock (this.Connections)
                        this.Connections.Add(connection);
                }
            }) { IsBackground = true }.Start();
        }
    }
}
