// Replacement for FySystem's LSTP messages (FySystem is served by no registry).
using FySystem.IO;

namespace FySystem.Net.LSTP
{
    public class LSTPWebRequest
    {
        public string Path { get; }
        public CSon? Body { get; set; }

        public LSTPWebRequest(string path)
        {
            this.Path = path;
        }
    }

    public class LSTPResponse
    {
        public int Status { get; set; }
        public string Error { get; set; } = string.Empty;
        public CSon Body { get; set; } = new CSon(null);

        public void WriteError(int status, string error)
        {
            this.Status = status;
            this.Error = error;
        }
    }

    /// <summary>
    /// A file arriving on the connection: Tag is the name the sender gave it, FileName its own name.
    /// </summary>
    public class LSTPFileRequest
    {
        public string Tag { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;
    }

    /// <summary>
    /// Where a received file is written: Path combined with DestName.
    /// </summary>
    public class ReceiveFileConfig
    {
        public string Path { get; set; } = string.Empty;
        public string? DestName { get; set; }
    }
}
