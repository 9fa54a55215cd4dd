/*
 * The launcher window reads the server manifest, compares the local files, downloads what differs,
 * then enables Play, or starts the game at once in auto mode. When the launcher's own exe is among
 * the changed files, it is replaced first, a new instance is started with the same auto and repair
 * flags, and this one closes. Actualizeaza runs as an async method on the UI thread, and Compara
 * runs on a pool thread; both write progress only into the shared StarePatch. A 100 ms timer
 * copies that state into the controls through Arata. Captura renders a still window into a PNG
 * with no network access.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SelsaVia
{
    // --------------------------------------------------------------- fereastra
    sealed class FereastraLauncher : Form
    {
        readonly string folder;
        readonly bool auto, repara;
        readonly Patcher patcher;
        internal readonly StarePatch Stare = new StarePatch();
        /// <summary>
        /// Starts as a completed task, so awaiting it before the first update returns at once. Each
        /// new update run replaces it.
        /// </summary>
        internal Task Actualizare = Task.FromResult(0);
        /// <summary>
        /// captura stops OnShown from starting an update. ultimaForteaza lets Reincearca repeat the
        /// last run with the same forteaza value.
        /// </summary>
        bool captura, ultimaForteaza;

        readonly Label titluStiri = new Label { Location = new Point(16, 12), Size = new Size(500, 24), Font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold) };
        internal readonly TextBox stiri = new TextBox { Location = new Point(16, 40), Size = new Size(500, 250), Multiline = true, ReadOnly = true, TabStop = false, ScrollBars = ScrollBars.Vertical };
        readonly Label client = new Label { Location = new Point(540, 270), Size = new Size(164, 20), TextAlign = ContentAlignment.MiddleRight };
        internal readonly Button joaca = new Button { Location = new Point(540, 40), Size = new Size(164, 56), Enabled = false, Font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold) };
        readonly Button setari = new Button { Location = new Point(540, 110), Size = new Size(164, 32) };
        readonly Button verifica = new Button { Location = new Point(540, 150), Size = new Size(164, 32) };
        internal readonly Button reincearca = new Button { Location = new Point(584, 380), Size = new Size(120, 32), Visible = false };
        readonly Label text = new Label { Location = new Point(16, 306), Size = new Size(560, 40) };
        readonly Label dreapta = new Label { Location = new Point(584, 306), Size = new Size(120, 20), TextAlign = ContentAlignment.TopRight };
        readonly ProgressBar bara = new ProgressBar { Location = new Point(16, 348), Size = new Size(688, 22) };
        readonly Label detaliu = new Label { Location = new Point(16, 380), Size = new Size(560, 40) };
        /// <summary>
        /// A Forms timer ticks on the UI thread, so Arata can touch controls while other threads
        /// only write Stare.
        /// </summary>
        readonly Timer ceas = new Timer { Interval = 100 };

        public FereastraLauncher(string folder, bool auto, bool repara)
        {
            this.folder = folder;
            this.auto = auto;
            this.repara = repara;
            patcher = new Patcher(folder);
            Text = Path.GetFileNameWithoutExtension(Patcher.ExeJoc);
            ClientSize = new Size(720, 430);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.AddRange(new Control[] { titluStiri, stiri, client, joaca, setari, verifica, reincearca, text, dreapta, bara, detaliu });

            joaca.Click += (s, e) => Joaca();
            setari.Click += (s, e) => DeschideSetari();
            // This button always forces a full check, whatever flags the window was started with.
            verifica.Click += (s, e) => Actualizare = Actualizeaza(true);
            reincearca.Click += (s, e) => Actualizare = Actualizeaza(ultimaForteaza);
            ceas.Tick += (s, e) => Arata();
            AplicaTexte();
        }

        void AplicaTexte()
        {
            joaca.Text = Texte.Joaca;
            setari.Text = Texte.Setari;
            verifica.Text = Texte.Repara;
            reincearca.Text = Texte.Reincearca;
            titluStiri.Text = Texte.Noutati;
            var lista = patcher.Stiri;
            // Called again after every manifest read and settings save, so news, version and
            // language follow the latest data. Entries are separated by a blank line, each with
            // its date line followed by its text.
            stiri.Text = lista.Count == 0 ? Texte.FaraStiri
                : string.Join(Environment.NewLine + Environment.NewLine, lista.Select(x => x.Data + Environment.NewLine + x.Text));
            // The version is appended only when it is positive, giving Client plus " 7" for
            // version 7. Version 0 shows the label alone.
            client.Text = Texte.Client + (patcher.Versiune > 0 ? " " + patcher.Versiune : "");
        }

        /// <summary>Copiaza starea (scrisa si din alte fire) in controale.</summary>
        void Arata()
        {
            text.Text = Stare.Text;
            dreapta.Text = Stare.Dreapta;
            detaliu.Text = Stare.Detaliu;
            // Clamped because ProgressBar.Value throws outside 0..100. The cast truncates, so 66.6
            // shows as 66.
            bara.Value = (int)Math.Max(0, Math.Min(100, Stare.Procent));
        }

        protected override void OnShown(EventArgs e)
        {
            // The update starts on OnShown so the window is visible before any network work
            // begins.
            if (!captura) Actualizare = Actualizeaza(repara);
            base.OnShown(e);
        }

        async Task Actualizeaza(bool forteaza)
        {
            ultimaForteaza = forteaza;
            // Play, repair and retry are unavailable during a run, so no second update can start
            // alongside it. The finally block re-enables repair; Play comes back only on success.
            joaca.Enabled = verifica.Enabled = reincearca.Visible = false;
            Stare.Procent = 0;
            Stare.Text = Texte.Conectare;
            Stare.Dreapta = Stare.Detaliu = "";
            Arata();
            ceas.Start();
            // Holds the entry being written so a write failure can name its file. It is reset to
            // null after the downloads, so later IO errors are reported as connection errors.
            IntrareManifest curent = null;
            try
            {
                var manifest = await patcher.CitesteManifest();
                AplicaTexte();
                Stare.Text = Texte.Verific;
                var lipsa = await Task.Run(() => patcher.Compara(manifest, forteaza, (k, n) =>
                {
                    // For example, k = 30 of n = 120 files gives 25, and the right-hand label
                    // formats 30 and 120 through Texte.Fisiere.
                    Stare.Procent = 100.0 * k / n;
                    Stare.Dreapta = string.Format(Texte.Fisiere, k, n);
                }));

                // Launcherul insusi se actualizeaza primul, apoi porneste din nou.
                string exe = Path.GetFullPath(Application.ExecutablePath);
                // The launcher's own exe is found by comparing full paths, case-insensitively,
                // with the local path of each changed entry.
                curent = lipsa.FirstOrDefault(x => string.Equals(Path.GetFullPath(patcher.CaleLocala(x.Cale)), exe, StringComparison.OrdinalIgnoreCase));
                if (curent != null)
                {
                    Stare.Text = Texte.ActualizezLauncher;
                    string vechi = exe + ".vechi";
                    if (File.Exists(vechi)) File.Delete(vechi);
                    // On Windows a running exe can be renamed but not overwritten, so it is moved
                    // aside to .vechi first. An earlier .vechi is deleted beforehand because
                    // File.Move fails on an existing target.
                    File.Move(exe, vechi);
                    try { await patcher.Descarca(curent, exe, null); }
                    catch { File.Move(vechi, exe); throw; }
                    patcher.ActualizeazaCache(curent);
                    // With auto and forteaza both set, this gives "--dupa-actualizare --auto
                    // --repara". This instance downloads none of the remaining entries of lipsa.
                    string arg = "--dupa-actualizare" + (auto ? " --auto" : "") + (forteaza ? " --repara" : "");
                    Process.Start(new ProcessStartInfo(exe, arg) { WorkingDirectory = folder, UseShellExecute = false });
                    // Close disposes this form, which is why the finally block checks IsDisposed.
                    Close();
                    return;
                }

                // Progress counts bytes across all files, and total is at least 1 so an empty list
                // or zero sizes cannot divide by zero. For example, files of 300 and 700 bytes,
                // with 350 received of the second, give (300 + 350) / 1000 = 65.
                long total = Math.Max(1, lipsa.Sum(x => x.Marime)), gata = 0;
                for (int i = 0; i < lipsa.Count; i++)
                {
                    curent = lipsa[i];
                    Stare.Text = string.Format(Texte.Descarc, curent.Cale);
                    Stare.Dreapta = string.Format(Texte.Fisiere, i + 1, lipsa.Count);
                    await patcher.Descarca(curent, patcher.CaleLocala(curent.Cale), o =>
                    {
                        Stare.Procent = 100.0 * (gata + o) / total;
                        Stare.Detaliu = string.Format("{0:N0} / {1:N0}", gata + o, total);
                    });
                    // The cache is updated only after the file is written. gata grows by the
                    // declared size, not by the bytes actually received.
                    patcher.ActualizeazaCache(curent);
                    gata += curent.Marime;
                }
                curent = null;

                Texte.AsiguraLimba(folder);
                Stare.Procent = 100;
                Stare.Text = Texte.Gata;
                Stare.Detaliu = "";
                joaca.Enabled = true;
                // Joaca closes the window, so in auto mode a successful run ends here.
                if (auto) Joaca();
            }
            catch (PatchException ex) when (ex.Message != "manifest") { Eroare(ex.Message); }
            catch (Exception ex) when (curent != null && (ex is IOException || ex is UnauthorizedAccessException))
            { Eroare(string.Format(Texte.EroareScriere, curent.Cale)); }
            catch (Exception) { Eroare(Texte.EroareConexiune); }
            finally
            {
                ceas.Stop();
                // Once the self-update path has closed the form, its controls must not be touched.
                if (!IsDisposed)
                {
                    verifica.Enabled = true;
                    Arata();
                }
            }
        }

        void Eroare(string mesaj)
        {
            Stare.Text = mesaj;
            Stare.Detaliu = "";
            joaca.Enabled = false;
            // Retry is shown here. Repair is re-enabled by the finally block in Actualizeaza, or
            // stays as it was when this is called from Captura.
            reincearca.Visible = true;
        }

        void Joaca()
        {
            Stare.Text = Texte.Pornesc;
            // Arata runs first so the starting text is painted before the game starts and the
            // window closes.
            Arata();
            patcher.PornesteJocul();
            Close();
        }

        internal void DeschideSetari()
        {
            using (var d = new FereastraSetari(folder))
                if (d.ShowDialog(this) != DialogResult.OK) return;
            AplicaTexte();
            // After an error, Play is disabled and the error text is kept; only a finished state
            // gets Gata back.
            if (joaca.Enabled) Stare.Text = Texte.Gata;
            Stare.Detaliu = TS.Salvat;
            Arata();
        }

        /// <summary>
        /// Deseneaza fereastra in repaus intr-un PNG, fara retea. Se copiaza ecranul: sub Mono
        /// DrawToBitmap nu deseneaza controalele copil.
        /// </summary>
        public void Captura(string png, bool setari, bool eroare)
        {
            // Set before Show so OnShown does not start an update.
            captura = true;
            if (eroare) Eroare(Texte.EroareConexiune);
            else
            {
                Stare.Procent = 100;
                Stare.Text = Texte.Gata;
                joaca.Enabled = true;
            }
            Arata();
            StartPosition = FormStartPosition.Manual;
            Location = new Point(0, 0);
            // The window is placed at the screen origin and on top, so the screen copy captures
            // this window and not whatever is behind it.
            TopMost = true;
            Show();
            Form dialog = null;
            if (setari)
            {
                dialog = new FereastraSetari(folder) { StartPosition = FormStartPosition.Manual, TopMost = true };
                // The dialog is centred over the launcher, with each coordinate clamped to 0 when
                // the dialog is larger.
                dialog.Location = new Point(Math.Max(0, (Width - dialog.Width) / 2), Math.Max(0, (Height - dialog.Height) / 2));
                dialog.Show(this);
            }
            // About half a second of message pumping lets both windows paint before the copy.
            for (int i = 0; i < 10; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            // The bitmap origin is the top-left corner of the client area, so RectangleToClient on
            // the dialog's bounds gives its frame in bitmap coordinates.
            var r = RectangleToScreen(ClientRectangle);
            using (var bmp = new Bitmap(r.Width, r.Height))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.CopyFromScreen(r.Location, Point.Empty, r.Size);
                    // Fara manager de ferestre dialogul nu are chenar; il desenam.
                    if (dialog != null) g.DrawRectangle(SystemPens.ControlDarkDark, RectangleToClient(dialog.Bounds));
                }
                bmp.Save(png, ImageFormat.Png);
            }
            if (dialog != null) dialog.Close();
            Close();
        }
    }
}
