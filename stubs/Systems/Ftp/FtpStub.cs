// Stand-in for the FTP servers that hold the EL images: the rows of the table FTPSetting give their address (the
// report's EL download fetches ftp://<Address><el_path> with FtpWebRequest). It keeps the files it is sent (STOR)
// in a folder and serves them back (RETR, SIZE, LIST, NLST), with the commands FtpWebRequest uses: USER, PASS, PWD,
// CWD, CDUP, TYPE, PASV, EPSV, MKD, DELE, NOOP, QUIT. Any account is let in.
// Start: dotnet run --project stubs/Systems/Ftp -- --urls ftp://127.0.0.1:53307 [--root <folder>]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;

public static class FtpStub
{
    /// <summary>The folder that holds the files (FTP path /a/b.jpg is Root/a/b.jpg).</summary>
    public static string Root { get; private set; }

    /// <summary>Starts the server on the host and port of the url (ftp://127.0.0.1:53307); files in root (default: a new temp folder).</summary>
    public static WebApplication Start(string url, string root = null)
    {
        var uri = new Uri(url);
        Root = root ?? Path.Combine(Path.GetTempPath(), "ftp-stub-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Root);
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Parse(uri.Host), uri.Port, l => l.Run(Session)));
        var app = builder.Build();
        app.Start();
        return app;
    }

    /// <summary>One control connection.</summary>
    static async Task Session(ConnectionContext connection)
    {
        var stream = new DuplexStream(connection);
        var reader = new StreamReader(stream, Encoding.UTF8);
        var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
        string cwd = "/";
        TcpListener passive = null;
        async Task Reply(string text) => await writer.WriteLineAsync(text);
        async Task Data(Func<Stream, Task> transfer, string opening)
        {
            // Only passive transfers are served here: PORT and EPRT fall through to the 502
            // default, whereas an FTP server also supports active mode, in which it connects out
            // to the client.
            if (passive == null) { await Reply("425 Use PASV or EPSV first."); return; }
            await Reply(opening);
            using (var client = await passive.AcceptTcpClientAsync())
            using (var data = client.GetStream()) await transfer(data);
            passive.Stop(); passive = null;
            await Reply("226 Transfer complete.");
        }
        await Reply("220 FTP stand-in ready.");
        try
        {
            string line;
            while ((line = await reader.ReadLineAsync()) != null)
            {
                var space = line.IndexOf(' ');
                var verb = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
                var arg = space < 0 ? "" : line.Substring(space + 1).Trim();
                var local = Local(cwd, arg);
                // Every command is served whether or not USER and PASS came first, whereas an FTP
                // server answers 530 to such commands until the client has logged in.
                switch (verb)
                {
                    case "USER": await Reply("331 Password required."); break;
                    case "PASS": await Reply("230 Logged in."); break;
                    case "SYST": await Reply("215 UNIX Type: L8"); break;
                    case "FEAT": await Reply("211-Features:\r\n SIZE\r\n EPSV\r\n UTF8\r\n211 End"); break;
                    case "OPTS": await Reply("200 OK."); break;
                    // TYPE, MODE and STRU are acknowledged but have no effect, so RETR and STOR
                    // copy bytes unchanged even in ASCII type, where an FTP server would convert
                    // line ends.
                    case "NOOP": case "TYPE": case "MODE": case "STRU": await Reply("200 OK."); break;
                    case "PWD": case "XPWD": await Reply("257 \"" + cwd + "\" is the current directory."); break;
                    case "CWD":
                        if (Directory.Exists(local.Item2)) { cwd = local.Item1; await Reply("250 OK."); }
                        else await Reply("550 No such directory.");
                        break;
                    case "CDUP": cwd = Local(cwd, "..").Item1; await Reply("250 OK."); break;
                    case "MKD": Directory.CreateDirectory(local.Item2); await Reply("257 \"" + local.Item1 + "\" created."); break;
                    case "DELE":
                        if (File.Exists(local.Item2)) { File.Delete(local.Item2); await Reply("250 Deleted."); }
                        else await Reply("550 No such file.");
                        break;
                    case "SIZE":
                        if (File.Exists(local.Item2)) await Reply("213 " + new FileInfo(local.Item2).Length);
                        else await Reply("550 No such file.");
                        break;
                    case "PASV":
                    case "EPSV":
                        passive?.Stop();
                        passive = new TcpListener(IPAddress.Loopback, 0);
                        passive.Start();
                        var port = ((IPEndPoint)passive.LocalEndpoint).Port;
                        if (verb == "EPSV") await Reply("229 Entering Extended Passive Mode (|||" + port + "|)");
                        else await Reply("227 Entering Passive Mode (127,0,0,1," + (port / 256) + "," + (port % 256) + ")");
                        break;
                    case "RETR":
                        if (!File.Exists(local.Item2)) { await Reply("550 No such file."); break; }
                        await Data(async data => { using (var file = File.OpenRead(local.Item2)) await file.CopyToAsync(data); }, "150 Opening data connection.");
                        break;
                    case "STOR":
                        Directory.CreateDirectory(Path.GetDirectoryName(local.Item2));
                        await Data(async data => { using (var file = File.Create(local.Item2)) await data.CopyToAsync(file); }, "150 Ready to receive.");
                        break;
                    case "LIST":
                    case "NLST":
                        var folder = arg.StartsWith("-") ? Local(cwd, "").Item2 : local.Item2;
                        var names = Directory.Exists(folder) ? Directory.GetFileSystemEntries(folder).Select(Path.GetFileName).OrderBy(x => x).ToArray() : new string[0];
                        // Each LIST line carries a fixed date and the owner ftp, in place of the
                        // entry's real modification time and owner.
                        var text = string.Join("\r\n", verb == "NLST" ? names : names.Select(n => (Directory.Exists(Path.Combine(folder, n)) ? "drwxr-xr-x" : "-rw-r--r--") + " 1 ftp ftp " + (File.Exists(Path.Combine(folder, n)) ? new FileInfo(Path.Combine(folder, n)).Length : 0) + " Jan 01 00:00 " + n)) + (names.Length > 0 ? "\r\n" : "");
                        await Data(async data => { var bytes = Encoding.UTF8.GetBytes(text); await data.WriteAsync(bytes, 0, bytes.Length); }, "150 Here comes the listing.");
                        break;
                    case "QUIT": await Reply("221 Bye."); return;
                    default: await Reply("502 Command not implemented."); break;
                }
            }
        }
        finally { passive?.Stop(); }
    }

    /// <summary>The FTP path (from the current directory) and its file under Root.</summary>
    static Tuple<string, string> Local(string cwd, string path)
    {
        var full = path.StartsWith("/") ? path : cwd.TrimEnd('/') + "/" + path;
        var parts = new System.Collections.Generic.List<string>();
        foreach (var part in full.Replace('\\', '/').Split('/'))
        {
            if (part == "" || part == ".") continue;
            if (part == "..") { if (parts.Count > 0) parts.RemoveAt(parts.Count - 1); continue; }
            parts.Add(part);
        }
        return Tuple.Create("/" + string.Join("/", parts), Path.Combine(new[] { Root }.Concat(parts).ToArray()));
    }

    /// <summary>The connection's pipes as one stream.</summary>
    sealed class DuplexStream : Stream
    {
        readonly Stream _in, _out;
        public DuplexStream(ConnectionContext c) { _in = c.Transport.Input.AsStream(); _out = c.Transport.Output.AsStream(); }
        public override bool CanRead => true;
        public override bool CanWrite => true;
        public override bool CanSeek => false;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() => _out.Flush();
        public override Task FlushAsync(System.Threading.CancellationToken token) => _out.FlushAsync(token);
        public override int Read(byte[] buffer, int offset, int count) => _in.Read(buffer, offset, count);
        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, System.Threading.CancellationToken token) => _in.ReadAsync(buffer, offset, count, token);
        public override void Write(byte[] buffer, int offset, int count) => _out.Write(buffer, offset, count);
        public override Task WriteAsync(byte[] buffer, int offset, int count, System.Threading.CancellationToken token) => _out.WriteAsync(buffer, offset, count, token);
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }

    public static void Main(string[] args)
    {
        var url = "ftp://127.0.0.1:53307";
        string root = null;
        for (var i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--urls") url = args[i + 1];
            if (args[i] == "--root") root = args[i + 1];
        }
        Start(url, root).WaitForShutdown();
    }
}
