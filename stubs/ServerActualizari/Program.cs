// Stand-in for the Evvivan2 update server (a small working replacement, not the real one).
// Serves a release folder on 127.0.0.1 in the form Patcher reads:
//   manifest.txt  EVVIVAN2_PATCH, "versiune<TAB>N", then "sha256<TAB>size<TAB>mode<TAB>path" per file
//   stiri.txt     the news file given on the command line (404 without one)
//   o/xx/sha      the bytes of the release file with that sha256 (404 otherwise)
// Usage: mono ServerActualizari.exe <release folder> <port> [news file] [version]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace ServerActualizari
{
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("mono ServerActualizari.exe <release folder> <port> [news file] [version]");
                Environment.Exit(2);
            }
            var server = new ServerPatch(args[0], int.Parse(args[1]), args.Length > 2 ? args[2] : null,
                                         args.Length > 3 ? int.Parse(args[3]) : 1);
            Console.WriteLine("http://127.0.0.1:" + args[1] + "/ <- " + Path.GetFullPath(args[0]));
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public sealed class ServerPatch : IDisposable
    {
        readonly string release, stiri;
        readonly int versiune;
        readonly HttpListener ascultator = new HttpListener();
        // sha256 -> fisierul din release, din ultimul manifest calculat.
        readonly Dictionary<string, string> dupaSha = new Dictionary<string, string>();

        public ServerPatch(string release, int port, string stiri, int versiune = 1)
        {
            this.release = Path.GetFullPath(release);
            this.stiri = stiri;
            this.versiune = versiune;
            ascultator.Prefixes.Add("http://127.0.0.1:" + port + "/");
            ascultator.Start();
            new Thread(Asculta) { IsBackground = true }.Start();
        }

        void Asculta()
        {
            while (ascultator.IsListening)
            {
                HttpListenerContext c;
                try { c = ascultator.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Raspunde(c));
            }
        }

        void Raspunde(HttpListenerContext c)
        {
            // Calea fara query string (?t=...).
            string cale = c.Request.Url.AbsolutePath.TrimStart('/');
            string[] p = cale.Split('/');
            string fisier;
            try
            {
                if (cale == "manifest.txt") Trimite(c, Encoding.UTF8.GetBytes(Manifest()));
                else if (cale == "stiri.txt" && stiri != null && File.Exists(stiri)) Trimite(c, File.ReadAllBytes(stiri));
                else if (p.Length == 3 && p[0] == "o" && p[2].StartsWith(p[1]) && (fisier = Fisier(p[2])) != null)
                    using (var f = File.OpenRead(fisier))
                    {
                        c.Response.ContentLength64 = f.Length;
                        f.CopyTo(c.Response.OutputStream);
                    }
                else c.Response.StatusCode = 404;
                c.Response.Close();
            }
            catch (Exception) { c.Response.Abort(); }
        }

        static void Trimite(HttpListenerContext c, byte[] date)
        {
            c.Response.ContentLength64 = date.Length;
            c.Response.OutputStream.Write(date, 0, date.Length);
        }

        string Fisier(string sha)
        {
            lock (dupaSha)
            {
                if (!dupaSha.ContainsKey(sha)) Manifest();
                return dupaSha.TryGetValue(sha, out string f) ? f : null;
            }
        }

        string Manifest()
        {
            var sb = new StringBuilder("EVVIVAN2_PATCH\nversiune\t" + versiune + "\n");
            lock (dupaSha)
            {
                dupaSha.Clear();
                foreach (string f in Directory.GetFiles(release, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
                {
                    string sha;
                    using (var h = SHA256.Create())
                    using (var s = File.OpenRead(f))
                        sha = string.Concat(h.ComputeHash(s).Select(b => b.ToString("x2")));
                    dupaSha[sha] = f;
                    string rel = f.Substring(release.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                    string mod = rel.EndsWith(".cfg", StringComparison.OrdinalIgnoreCase) ? "U" : "F";
                    sb.Append(sha).Append('\t').Append(new FileInfo(f).Length).Append('\t').Append(mod).Append('\t').Append(rel).Append('\n');
                }
            }
            return sb.ToString();
        }

        public void Dispose() { ascultator.Close(); }
    }
}
