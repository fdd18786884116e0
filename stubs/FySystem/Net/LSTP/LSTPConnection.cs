// Replacement for FySystem's LSTP connection (FySystem is served by no registry): one TCP connection
// used both ways. A frame is a JSON header, then the length of its data and the data: a call
// { id, path, body }, its answer { id, status, error, body }, or a file { tag, name } with its bytes.
using FySystem.IO;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace FySystem.Net.LSTP
{
    public class LSTPConnection
    {
        private readonly TcpClient _tcp;
        private readonly BinaryReader _reader;
        private readonly BinaryWriter _writer;
        private readonly Func<LSTPConnection, string, CSon, LSTPResponse> _handler;
        private readonly ConcurrentDictionary<int, Action<LSTPResponse>> _calls = new ConcurrentDictionary<int, Action<LSTPResponse>>();
        private int _lastId = 0;

        public Func<LSTPFileRequest, ReceiveFileConfig>? OnBeginReceiveFile { get; set; }
        public Action<LSTPFileRequest>? OnEndReceiveFile { get; set; }
        public bool Connected => _tcp.Connected;

        /// <param name="handler">Answers the calls that the other side makes.</param>
        public LSTPConnection(TcpClient tcp, Func<LSTPConnection, string, CSon, LSTPResponse> handler)
        {
            _tcp = tcp;
            _reader = new BinaryReader(tcp.GetStream(), Encoding.UTF8);
            _writer = new BinaryWriter(tcp.GetStream(), Encoding.UTF8);
            _handler = handler;
            new Thread(this.Receive) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The callback gets the answer on the connection's thread, or a status of -1 when the
        /// connection fails.
        /// </summary>
        public void BeginCall(LSTPWebRequest request, Action<LSTPResponse> callback)
        {
            int id = Interlocked.Increment(ref _lastId);
            _calls[id] = callback;
            try
            {
                this.Send(new JsonObject { ["id"] = id, ["path"] = request.Path, ["body"] = request.Body?.Node?.DeepClone() }, Array.Empty<byte>());
            }
            catch (Exception ex)
            {
                this.Fail(id, ex.Message);
            }
        }

        public void SendFile(string tag, string fileName)
        {
            this.Send(new JsonObject { ["tag"] = tag, ["name"] = Path.GetFileName(fileName) }, File.ReadAllBytes(fileName));
        }

        private void Send(JsonObject header, byte[] data)
        {
            lock (_writer)
            {
                _writer.Write(header.ToJsonString());
                _writer.Write(data.Length);
                _writer.Write(data);
                _writer.Flush();
            }
        }

        private void Fail(int id, string error)
        {
            if (_calls.TryRemove(id, out Action<LSTPResponse>? callback))
                callback(new LSTPResponse { Status = -1, Error = error });
        }

        private void Receive()
        {
            try
            {
                while (true)
                {
                    JsonNode header = JsonNode.Parse(_reader.ReadString())!;
                    byte[] data = _reader.ReadBytes(_reader.ReadInt32());
                    if (header["tag"] != null)
                    {
                        LSTPFileRequest file = new LSTPFileRequest { Tag = (string)header["tag"]!, FileName = (string)header["name"]! };
                        ReceiveFileConfig? config = this.OnBeginReceiveFile?.Invoke(file);
                        if (string.IsNullOrEmpty(config?.DestName))
                            continue;
                        File.WriteAllBytes(Path.Combine(config.Path, config.DestName), data);
                        this.OnEndReceiveFile?.Invoke(file);
                    }
                    else if (header["path"] != null)
                    {
                        Task.Run(() =>
                        {
                            LSTPResponse response = _handler(this, (string)header["path"]!, new CSon(header["body"]));
                            this.Send(new JsonObject { ["id"] = (int)header["id"]!, ["status"] = response.Status, ["error"] = response.Error, ["body"] = response.Body.Node?.DeepClone() }, Array.Empty<byte>());
                        });
                    }
                    else if (_calls.TryRemove((int)header["id"]!, out Action<LSTPResponse>? callback))
                    {
                        callback(new LSTPResponse { Status = (int)header["status"]!, Error = (string)header["error"]!, Body = new CSon(header["body"]) });
                    }
                }
            }
            catch (Exception ex)
            {
                _tcp.Close();
                foreach (int id in _calls.Keys)
                    this.Fail(id, "连接已断开：" + ex.Message);
            }
        }
    }
}
