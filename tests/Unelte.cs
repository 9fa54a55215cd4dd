/*
 * Mediu builds a test world under the temp folder: a release folder with Evvivan2.exe, game1.cfg
 * and seeded random data, a news file, and a free loopback port named in the game folder's
 * evvivan_patch.cfg. Unless told otherwise it starts a ServerPatch serving the release. The static
 * constructor starts one background STA thread with a message loop; PeFir posts work there and
 * waits, and Lanseaza uses it to open the launcher and close it after the update and callback.
 * Dispose stops the server and deletes the tree.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SelsaVia;
using ServerActualizari;
using Xunit;

// Texte.Cod si cultura firului sunt comune tuturor testelor.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Un folder de release, serverul-inlocuitor pe 127.0.0.1 si un folder de joc care il numeste.</summary>
    sealed class Mediu : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps each test's folders apart.
        /// </summary>
        public readonly string Radacina = Path.Combine(Path.GetTempPath(), "evvivan-test-" + Guid.NewGuid().ToString("N"));
        public readonly string Release, Joc, Stiri;
        public readonly int Port;
        public ServerPatch Server;

        public Mediu(bool cuServer = true)
        {
            Release = Path.Combine(Radacina, "release");
            Joc = Path.Combine(Radacina, "joc");
            Stiri = Path.Combine(Radacina, "stiri.txt");
            Directory.CreateDirectory(Path.Combine(Release, "data"));
            Directory.CreateDirectory(Joc);
            File.Copy(Bin("Evvivan2.exe"), Path.Combine(Release, "Evvivan2.exe"));
            File.WriteAllText(Path.Combine(Release, "game1.cfg"), "WIDTH\t\t\t1024\nMUSIC_VOLUME\t\t\t0.5\n");
            var date = new byte[200000];
            // The fixed seed gives the same 200000 bytes on every run.
            new Random(7).NextBytes(date);
            File.WriteAllBytes(Path.Combine(Release, "data", "lumea.dat"), date);
            File.WriteAllText(Stiri, "en\t2026-12-01\tWinter event\nro\t2026-12-01\tEveniment de iarnă\n");
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            // Port 0 lets the system pick a free port, which is read and then released for the
            // server.
            Port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            // Plain HTTP on loopback is what Patcher reads from the game folder.
            File.WriteAllText(Path.Combine(Joc, "evvivan_patch.cfg"), "URL=http://127.0.0.1:" + Port + "/\n");
            // With cuServer false the port stays unbound until PornesteServer is called, which is
            // how the connection-error test works.
            if (cuServer) PornesteServer();
        }

        public void PornesteServer() { Server = new ServerPatch(Release, Port, Stiri, 3); }

        public static string Bin(string fisier) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fisier); }

        public string InJoc(string rel) { return Path.Combine(Joc, rel); }

        public void Dispose()
        {
            if (Server != null) Server.Dispose();
            // Deletion errors are swallowed, so a file still in use can't fail a test whose
            // asserts passed.
            try { Directory.Delete(Radacina, true); } catch { }
        }

        // Sub Mono, ferestrele merg doar pe un singur fir de interfata, acelasi pentru toate testele.
        static Control poarta;

        static Mediu()
        {
            var gata = new ManualResetEvent(false);
            Control c = null;
            var fir = new Thread(() =>
            {
                c = new Control();
                // Reading Handle creates the window handle on this thread, giving BeginInvoke a
                // target.
                c.Handle.ToString();
                gata.Set();
                // Application.Run with no form keeps the loop going, and IsBackground lets the
                // process exit.
                Application.Run();
            }) { IsBackground = true };
            fir.SetApartmentState(ApartmentState.STA);
            fir.Start();
            gata.WaitOne();
            poarta = c;
        }

        /// <summary>Ruleaza a pe firul de interfata si asteapta sa se termine.</summary>
        public static void PeFir(Action a)
        {
            Exception eroare = null;
            var terminat = new ManualResetEvent(false);
            // Exceptions are caught on the UI thread and rethrown wrapped on the caller, so a
            // failing assert fails the test without stopping the loop.
            poarta.BeginInvoke((Action)(() =>
            {
                try { a(); }
                catch (Exception e) { eroare = e; }
                finally { terminat.Set(); }
            }));
            // Waits up to 90 seconds.
            Assert.True(terminat.WaitOne(TimeSpan.FromSeconds(90)), "fereastra nu s-a inchis");
            if (eroare != null) throw new Exception("pe firul ferestrei", eroare);
        }

        /// <summary>Ca Program.Main: alege limba, arata lansatorul si, dupa actualizare, ruleaza dupa si il inchide.</summary>
        public FereastraLauncher Lanseaza(bool auto = false, bool repara = false, Func<FereastraLauncher, Task> dupa = null)
        {
            FereastraLauncher f = null;
            PeFir(() =>
            {
                Texte.Alege(Joc);
                f = new FereastraLauncher(Joc, auto, repara);
                // Shown awaits the update, runs dupa only while the window is open, then closes
                // it, so ShowDialog and Lanseaza return after all of that.
                f.Shown += async (s, e) =>
                {
                    await f.Actualizare;
                    if (dupa != null && !f.IsDisposed) await dupa(f);
                    if (!f.IsDisposed) f.Close();
                };
                f.ShowDialog();
            });
            return f;
        }

        public static void Asteapta(Func<bool> conditie)
        {
            // Polls up to 300 times at 100 ms, about 30 seconds, then checks once more so that a
            // timeout fails the test.
            for (int i = 0; i < 300 && !conditie(); i++) Thread.Sleep(100);
            Assert.True(conditie());
        }
    }
}
