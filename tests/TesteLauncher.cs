/*
 * xUnit tests drive the launcher against a fresh Mediu environment per test: a release folder, a
 * game folder and usually a local ServerPatch on loopback. Some tests open FereastraLauncher on
 * the shared UI thread through Mediu.Lanseaza or run SelsaVia.exe as a mono process, and others
 * call Patcher, Texte and ConfigJoc directly. They check that an update copies the files and lists
 * them in config/evvivan_patch_local.tsv, and that game1.cfg keeps player edits while LANGUAGE is
 * written. They also check news fallback by language, error texts with the retry button,
 * self-replacement of the launcher, the settings dialog and screenshots. Texte.Cod is static, so
 * any test that sets it changes what the later tests read.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SelsaVia;
using Xunit;

namespace Tests
{
    public class TesteLauncher
    {
        /// <summary>
        /// Byte-for-byte comparison of the release copy of rel with the game-folder copy, used
        /// after an update to show the file arrived whole.
        /// </summary>
        static void LaFel(Mediu m, string rel)
        {
            Assert.Equal(File.ReadAllBytes(Path.Combine(m.Release, rel)), File.ReadAllBytes(m.InJoc(rel)));
        }

        [Fact]
        public void Actualizarea_aduce_fisierele_tine_cache_si_scrie_limba()
        {
            using (var m = new Mediu())
            {
                // Lanseaza returns only after the first update has finished and the window has
                // closed, so the files can be checked right away.
                var f = m.Lanseaza();
                Assert.Equal(Texte.Gata, f.Stare.Text);
                foreach (string rel in new[] { "Evvivan2.exe", "game1.cfg", "data/lumea.dat" })
                {
                    // game1.cfg is left out of the byte check because the launcher adds a LANGUAGE
                    // line to it, but it must still have a line in the local tsv that starts with
                    // its path and a tab.
                    if (rel != "game1.cfg") LaFel(m, rel);
                    Assert.Contains(File.ReadAllLines(m.InJoc("config/evvivan_patch_local.tsv")), l => l.StartsWith(rel + "\t"));
                }
                // game1.cfg a venit fara LANGUAGE: se scrie limba aleasa, restul ramane.
                var cfg = File.ReadAllLines(m.InJoc("game1.cfg"));
                Assert.Equal("WIDTH\t\t\t1024", cfg[0]);
                // LANGUAGE is written with four tabs, unlike the three used for other keys, and
                // goes after the lines that came from the server.
                Assert.Equal("LANGUAGE\t\t\t\t" + Texte.Cod, cfg.Last());
                Assert.Contains("Winter event", f.stiri.Text);
                // Fara evvivan_patch.cfg, manifestul si fisierele vin doar prin HTTPS.
                Assert.StartsWith("https://", new Patcher(m.Radacina).Adresa);
            }
        }

        [Fact]
        public void Stirile_urmeaza_limba_apoi_en_apoi_ro()
        {
            using (var m = new Mediu())
            {
                // This Patcher is built on the game folder, so it reads the URL from the
                // evvivan_patch.cfg that Mediu wrote there.
                var p = new Patcher(m.Joc);
                p.CitesteManifest().Wait();
                // 3 is the version that Mediu.PornesteServer passes to ServerPatch.
                Assert.Equal(3, p.Versiune);
                Texte.Cod = "ro";
                // Stiri is filtered by the current Texte.Cod when read: ro picks the ro line.
                Assert.Equal("Eveniment de iarnă", p.Stiri.Single().Text);
                Texte.Cod = "de";
                // de has no line of its own, so the en line is used.
                Assert.Equal("Winter event", p.Stiri.Single().Text);
                File.WriteAllText(m.Stiri, "ro\t2026-12-02\tDoar română\n");
                p.CitesteManifest().Wait();
                // With only a ro line left, de falls past the missing en line to ro, so the entry
                // that comes back is the one just written.
                Assert.Equal("2026-12-02", p.Stiri.Single().Data);
                File.Delete(m.Stiri);
                var f = m.Lanseaza();
                // With the news file deleted, the launcher's news box shows Texte.FaraStiri.
                Assert.Equal(Texte.FaraStiri, f.stiri.Text);
            }
        }

        [Fact]
        public void Auto_porneste_jocul_in_folderul_lui_si_inchide_launcherul()
        {
            using (var m = new Mediu())
            {
                // In auto mode the window stays hidden, the game is started and the launcher
                // closes by itself.
                var f = m.Lanseaza(auto: true);
                Assert.False(f.Visible);
                Mediu.Asteapta(() => File.Exists(m.InJoc("evvivan2.log")));
                // The test expects the game's log, written in the game folder, to hold the
                // arguments --selsavia and LANGUAGE=<code> separated by a tab.
                Assert.Equal("--selsavia\tLANGUAGE=" + Texte.Cod, File.ReadAllText(m.InJoc("evvivan2.log")).Trim());
            }
        }

        [Fact]
        public void Verificarea_fisierelor_prinde_ce_cache_ul_nu_vede()
        {
            using (var m = new Mediu())
            {
                m.Lanseaza();
                var p = new Patcher(m.Joc);
                // Result blocks until the manifest is read, and Compara later checks the game
                // folder against it.
                var manifest = p.CitesteManifest().Result;
                // Acelasi numar de octeti si aceeasi data: doar sha256 il prinde.
                // (Mono pastreaza doar secunda intreaga la SetLastWriteTimeUtc.)
                string dat = m.InJoc("data/lumea.dat");
                var data = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // The same whole-second time is set before and after the corruption, so size and
                // time match and only the hash can tell the files apart.
                File.SetLastWriteTimeUtc(dat, data);
                // The second argument true turns on hash checking, and an empty result means
                // nothing needs downloading.
                Assert.Empty(p.Compara(manifest, true, null));
                var stricat = File.ReadAllBytes(dat);
                // Flipping the bits of one byte leaves the length at 200000.
                stricat[100] ^= 0xff;
                File.WriteAllBytes(dat, stricat);
                File.SetLastWriteTimeUtc(dat, data);
                // Jucatorul isi schimba game1.cfg (mod U): nu se mai descarca.
                File.AppendAllText(m.InJoc("game1.cfg"), "GAMMA\t\t\t3\n");
                // Without hashing, neither the corrupted data file nor the edited game1.cfg is
                // listed.
                Assert.Empty(p.Compara(manifest, false, null));
                // With hashing only data/lumea.dat is listed: game1.cfg is changed but still not
                // offered.
                Assert.Equal("data/lumea.dat", p.Compara(manifest, true, null).Single().Cale);

                // repara: true makes the launcher verify by hash, so the corrupt file is fetched
                // again while the player's GAMMA line survives.
                var f = m.Lanseaza(repara: true);
                Assert.Equal(Texte.Gata, f.Stare.Text);
                LaFel(m, "data/lumea.dat");
                Assert.Contains("GAMMA\t\t\t3", File.ReadAllLines(m.InJoc("game1.cfg")));

                // O alta marime se vede si fara verificare.
                File.WriteAllBytes(dat, new byte[10]);
                // A size of 10 bytes instead of 200000 is listed even without hashing.
                Assert.Equal("data/lumea.dat", p.Compara(manifest, false, null).Single().Cale);
                // A path that climbs out of the game folder with .. is refused with
                // PatchException.
                Assert.Throws<PatchException>(() => p.CaleLocala("../afara.txt"));
            }
        }

        [Fact]
        public void Fara_server_arata_eroarea_si_Reincearca_reia_actualizarea()
        {
            // Without a server the port named in evvivan_patch.cfg is free, so the first update
            // fails to connect.
            using (var m = new Mediu(cuServer: false))
            {
                string eroare = null;
                bool reincearca = false, joaca = true;
                // dupa runs on the UI thread after the failed update: it records the error state,
                // starts the server, clicks Retry, and then awaits Actualizare as read after the
                // click, so the window closes only once the retry has finished.
                var f = m.Lanseaza(dupa: async x =>
                {
                    eroare = x.Stare.Text;
                    reincearca = x.reincearca.Visible;
                    joaca = x.joaca.Enabled;
                    m.PornesteServer();
                    x.reincearca.PerformClick();
                    await x.Actualizare;
                });
                Assert.Equal(Texte.EroareConexiune, eroare);
                Assert.True(reincearca);
                // Play stays disabled after a failed update.
                Assert.False(joaca);
                Assert.Equal(Texte.Gata, f.Stare.Text);
                LaFel(m, "data/lumea.dat");
            }
        }

        [Fact]
        public void Descarcarea_stricata_sau_fisierul_blocat_au_textul_lor()
        {
            using (var m = new Mediu())
            {
                // Fisierul de pe server se schimba dupa manifest: sha256 nu se potriveste.
                var p = new Patcher(m.Joc);
                var e = p.CitesteManifest().Result.Single(x => x.Cale == "data/lumea.dat");
                // Zeros of the same length replace the served file after the manifest was read, so
                // the size matches but the sha256 does not.
                File.WriteAllBytes(Path.Combine(m.Release, "data", "lumea.dat"), new byte[e.Marime]);
                // Wait wraps the failure in AggregateException, so the message is read from
                // InnerException.
                var ex = Assert.Throws<AggregateException>(() => p.Descarca(e, m.InJoc("data/lumea.dat"), null).Wait());
                Assert.Equal(string.Format(Texte.EroareHash, "data/lumea.dat"), ex.InnerException.Message);
                // After a hash mismatch the data folder is empty: no partial file is left.
                Assert.Empty(Directory.GetFiles(m.InJoc("data")));

                // In locul fisierului sta un folder: nu se poate scrie.
                Directory.CreateDirectory(m.InJoc("data/lumea.dat"));
                bool reincearca = false;
                // dupa only records whether Retry is visible; Task.FromResult turns the assignment
                // into a finished task.
                var f = m.Lanseaza(dupa: x => Task.FromResult(reincearca = x.reincearca.Visible));
                Assert.Equal(string.Format(Texte.EroareScriere, "data/lumea.dat"), f.Stare.Text);
                Assert.True(reincearca);
            }
        }

        [Fact]
        public void Launcherul_vechi_se_inlocuieste_si_reporneste()
        {
            using (var m = new Mediu())
            {
                string exe = m.InJoc("SelsaVia.exe"), nou = Path.Combine(m.Release, "SelsaVia.exe");
                File.Copy(Mediu.Bin("SelsaVia.exe"), exe);
                File.Copy(Mediu.Bin("SelsaVia.exe"), nou);
                // The appended text makes the release copy differ from the installed one, so the
                // running launcher sees a newer version of itself.
                File.AppendAllText(nou, "versiune noua");
                // Cel nou porneste cu --dupa-actualizare --auto, termina actualizarea si porneste jocul.
                using (Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" --auto") { WorkingDirectory = m.Joc, UseShellExecute = false }))
                    Mediu.Asteapta(() => File.Exists(m.InJoc("evvivan2.log")));
                // The installed launcher has been overwritten with the release copy.
                Assert.Equal(File.ReadAllBytes(nou), File.ReadAllBytes(exe));
                // A .vechi file may remain for a while after the swap, so the test polls until it
                // is gone.
                Mediu.Asteapta(() => !File.Exists(exe + ".vechi"));
            }
        }

        [Fact]
        public void Limba_vine_din_game1cfg_din_Windows_sau_en()
        {
            using (var m = new Mediu(cuServer: false))
            {
                // The UI culture is saved here and restored in finally, so the tests that follow
                // see the one they started with.
                var cultura = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("cs-CZ");
                    Texte.Alege(m.Joc);
                    // cs-CZ maps to the code cz, not cs.
                    Assert.Equal("cz", Texte.Cod);
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja-JP");
                    Texte.Alege(m.Joc);
                    // ja-JP gives en.
                    Assert.Equal("en", Texte.Cod);

                    string cfg = m.InJoc("game1.cfg");
                    // The key Language is in mixed case and followed by a single tab.
                    File.WriteAllText(cfg, "WIDTH 800\nLanguage\tde\n");
                    Texte.AsiguraLimba(m.Joc);
                    Texte.Alege(m.Joc);
                    Assert.Equal("de", Texte.Cod);
                    Texte.Schimba("hu", m.Joc);
                    // Schimba replaces the Language line, whatever its case, with LANGUAGE, four
                    // tabs and the code, and leaves the other lines as written.
                    Assert.Equal(new[] { "WIDTH 800", "LANGUAGE\t\t\t\thu" }, File.ReadAllLines(cfg));
                    Texte.Schimba("xx", m.Joc);
                    // The unknown code xx is ignored, so Cod stays hu.
                    Assert.Equal("hu", Texte.Cod);
                }
                finally { Thread.CurrentThread.CurrentUICulture = cultura; }
            }
        }

        [Fact]
        public void ConfigJoc_citeste_si_rescrie_game1cfg()
        {
            using (var m = new Mediu(cuServer: false))
            {
                string cfg = m.InJoc("game1.cfg");
                // The input mixes spaces and tabs and has an empty line, a key with no value, a
                // second lower-case width and a value with inner spaces.
                File.WriteAllText(cfg, "WIDTH   1024\n\nSINGUR\nMUSIC_VOLUME\t0.25\nwidth 640\nCEVA  a  b\n");
                var c = new ConfigJoc(m.Joc);
                Assert.Equal(1024, c.Int("WIDTH", 0));
                Assert.Equal(0.25f, c.Float("MUSIC_VOLUME", 1));
                // A missing key gives back the default.
                Assert.Equal(7, c.Int("LIPSA", 7));
                // Get returns the rest of the line after the key and gap, keeping inner spaces.
                Assert.Equal("a  b", c.Get("CEVA", null));
                // Width updates the first line, WIDTH, and not the later width line: matching
                // ignores case and stops at the first hit.
                c.Set("Width", 1280);
                // A key not yet present is appended at the end.
                c.Set("GAMMA", 4);
                c.Scrie();
                // Every key-value line is rewritten as key, three tabs and value, while the empty
                // line and SINGUR stay as they were.
                Assert.Equal(new[] { "WIDTH\t\t\t1280", "", "SINGUR", "MUSIC_VOLUME\t\t\t0.25", "width\t\t\t640", "CEVA\t\t\ta  b", "GAMMA\t\t\t4" },
                             File.ReadAllLines(cfg));
            }
        }

        [Fact]
        public void Setarile_se_citesc_se_salveaza_si_schimba_limba()
        {
            using (var m = new Mediu(cuServer: false))
            {
                string cfg = m.InJoc("game1.cfg");
                // Each value gives a known control reading, and NECUNOSCUT must survive saving.
                File.WriteAllText(cfg, "WIDTH\t1280\nHEIGHT\t720\nWINDOWED\t0\nMUSIC_VOLUME\t0.5\nSHADOW_LEVEL\t4\nNECUNOSCUT\t9\nLANGUAGE\tro\n");
                string inainte = File.ReadAllText(cfg);
                Texte.Alege(m.Joc);
                FereastraLauncher f = null;
                object[] citite = null;
                // Everything runs in one PeFir call; DeschideSetari blocks while the dialog is
                // open, so Raspunde is armed before each call.
                Mediu.PeFir(() =>
                {
                    f = new FereastraLauncher(m.Joc, false, false);
                    // Anuleaza: nu se scrie nimic.
                    Raspunde(d => d.anuleaza.PerformClick());
                    f.DeschideSetari();
                    // Cancel leaves the file text exactly as before.
                    Assert.Equal(inainte, File.ReadAllText(cfg));
                    Raspunde(d =>
                    {
                        citite = new object[] { d.rezolutie.SelectedItem, d.modAfisare.SelectedItem, d.muzica.Value, d.umbre.SelectedItem };
                        // Index 2 is saved as WINDOWED 2.
                        d.modAfisare.SelectedIndex = 2;
                        // The slider read 50 from 0.5, and 75 is saved as 0.75.
                        d.muzica.Value = 75;
                        d.cursor.Checked = true;
                        d.limba.SelectedItem = "fr";
                        d.salveaza.PerformClick();
                    });
                    f.DeschideSetari();
                });
                // WINDOWED 0 reads as Ecran complet and SHADOW_LEVEL 4 as Ultra.
                Assert.Equal(new object[] { "1280 x 720", "Ecran complet", 50, "Ultra" }, citite);
                var linii = File.ReadAllLines(cfg);
                Assert.Contains("WINDOWED\t\t\t2", linii);
                Assert.Contains("MUSIC_VOLUME\t\t\t0.75", linii);
                Assert.Contains("SOFTWARE_CURSOR\t\t\t1", linii);
                Assert.Contains("NECUNOSCUT\t\t\t9", linii);
                Assert.Contains("LANGUAGE\t\t\t\tfr", linii);
                // Saving with a new language also switches Texte.Cod and retitles the play button.
                Assert.Equal("fr", Texte.Cod);
                Assert.Equal(Texte.Joaca, f.joaca.Text);
                Assert.Equal(TS.Salvat, f.Stare.Detaliu);
            }
        }

        /// <summary>Cand se deschide dialogul de setari, il foloseste ca un jucator.</summary>
        static void Raspunde(Action<FereastraSetari> jucator)
        {
            // A WinForms timer ticks on the UI thread even while the modal dialog runs its loop,
            // so it can find and drive the dialog.
            var ceas = new System.Windows.Forms.Timer { Interval = 100 };
            ceas.Tick += (s, e) =>
            {
                // Only a visible dialog counts, so one that is not yet shown is picked up on a
                // later tick.
                var d = Application.OpenForms.OfType<FereastraSetari>().FirstOrDefault(x => x.Visible);
                if (d == null) return;
                // Disposing before jucator runs makes it fire once, even if jucator closes the
                // dialog.
                ceas.Dispose();
                jucator(d);
            };
            ceas.Start();
        }

        [Fact]
        public void Captura_deseneaza_toata_fereastra_in_limba_ceruta()
        {
            using (var m = new Mediu(cuServer: false))
            {
                File.Copy(Mediu.Bin("SelsaVia.exe"), m.InJoc("SelsaVia.exe"));
                foreach (string mod in new[] { "eroare", "setari" })
                {
                    string png = Path.Combine(m.Radacina, mod + ".png");
                    // A separate mono process writes a PNG of the window in the given mode with
                    // language cz, and the test allows it 60 seconds.
                    using (var p = Process.Start(new ProcessStartInfo("mono", "SelsaVia.exe --captura " + png + " " + mod + " limba=cz") { WorkingDirectory = m.Joc, UseShellExecute = false }))
                        Assert.True(p.WaitForExit(60000));
                    using (var b = new Bitmap(png))
                    {
                        Assert.Equal(new Size(720, 430), b.Size);
                        // Controalele copil se vad: textul lor aduce multe culori.
                        var culori = Enumerable.Range(0, b.Width / 4).SelectMany(x => Enumerable.Range(0, b.Height / 4).Select(y => b.GetPixel(x * 4, y * 4))).Distinct().Count();
                        Assert.True(culori > 8, mod + ": " + culori);
                    }
                }
                // Capturing runs no update, so the local file list never appears.
                Assert.False(File.Exists(m.InJoc("config/evvivan_patch_local.tsv")));
            }
        }
    }
}
