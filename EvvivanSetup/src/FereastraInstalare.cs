/*
 * Installs the launcher into a chosen folder and uninstalls it. Instaleaza runs on the UI thread
 * as a chain of checks, and each failed check sets the status label and stops: the folder must be
 * writable, its drive must have 2 GiB free, and neither SelsaVia nor Evvivan2 may be running.
 * After the checks, SelsaVia.exe is copied from the setup's own directory, an optional desktop
 * .url shortcut is written, and the copy is started and kept in Lansator. The static Dezinstaleaza
 * asks for confirmation, then deletes the folder and the shortcut at CaleScurtatura, a mutable
 * static that the tests redirect.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace EvvivanSetup
{
    // ------------------------------------------------------------ instalarea
    sealed class FereastraInstalare : Form
    {
        const string Launcher = "SelsaVia.exe";
        /// <summary>
        /// Instaleaza and Dezinstaleaza both read this at call time, so assigning a new value
        /// changes where the shortcut is written and deleted.
        /// </summary>
        internal static string CaleScurtatura = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "Evvivan2.url");

        internal readonly TextBox folder = new TextBox { Location = new Point(16, 36), Size = new Size(340, 24) };
        readonly Button schimba = new Button { Location = new Point(364, 34), Size = new Size(100, 28) };
        internal readonly CheckBox scurtatura = new CheckBox { Location = new Point(16, 72), Size = new Size(448, 24), Checked = true };
        readonly Button instaleaza = new Button { Location = new Point(344, 108), Size = new Size(120, 32) };
        internal readonly Label stare = new Label { Location = new Point(16, 150), Size = new Size(448, 40) };
        internal Process Lansator;

        public FereastraInstalare()
        {
            Text = Texte.Titlu;
            ClientSize = new Size(480, 200);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            var eticheta = new Label { Text = Texte.Folder, Location = new Point(16, 12), Size = new Size(448, 20) };
            schimba.Text = Texte.Schimba;
            scurtatura.Text = Texte.Scurtatura;
            instaleaza.Text = Texte.Instaleaza;
            // The default target is Evvivan2 under the user's local application data. The browse
            // button also appends Evvivan2 to whatever folder is picked, so D:\Games becomes
            // D:\Games\Evvivan2.
            folder.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evvivan2");
            Controls.AddRange(new Control[] { eticheta, folder, schimba, scurtatura, instaleaza, stare });

            schimba.Click += (s, e) =>
            {
                using (var d = new FolderBrowserDialog { Description = Texte.AlegeFolder, SelectedPath = folder.Text })
                    if (d.ShowDialog(this) == DialogResult.OK) folder.Text = Path.Combine(d.SelectedPath, "Evvivan2");
            };
            instaleaza.Click += (s, e) => Instaleaza();
        }

        internal void Instaleaza()
        {
            stare.Text = Texte.SeInstaleaza;
            // Refresh repaints the label now, because the rest of the method blocks the UI thread
            // and no paint message is handled until it returns.
            stare.Refresh();
            string dest = folder.Text;
            try
            {
                // Creating the folder, then writing and deleting an empty probe file, proves write
                // access. Any exception, such as a path under an existing file, ends with
                // EroareFolder before anything is copied.
                Directory.CreateDirectory(dest);
                string proba = Path.Combine(dest, "evvivan_proba.tmp");
                File.WriteAllText(proba, "");
                File.Delete(proba);
            }
            catch (Exception) { stare.Text = Texte.EroareFolder; return; }
            // 2L << 30 is 2 × 2^30 = 2,147,483,648 bytes. The drive comes from the root of the
            // full path, so a relative folder is checked on the drive it resolves to.
            if (new DriveInfo(Path.GetPathRoot(Path.GetFullPath(dest))).AvailableFreeSpace < (2L << 30))
            {
                stare.Text = Texte.Spatiu;
                return;
            }
            string exe = Path.Combine(dest, Launcher);
            if (Process.GetProcessesByName("SelsaVia").Length > 0 || Process.GetProcessesByName("Evvivan2").Length > 0)
            {
                stare.Text = Texte.InchideJocul;
                return;
            }
            // An existing launcher is overwritten. An IOException here is taken to mean the file
            // is locked by a running copy.
            try { File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Launcher), exe, true); }
            catch (IOException) { stare.Text = Texte.InchideJocul; return; }
            if (scurtatura.Checked)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(CaleScurtatura));
                File.WriteAllText(CaleScurtatura, "[InternetShortcut]\r\nURL=" + new Uri(exe).AbsoluteUri + "\r\nIconFile=" + exe + "\r\nIconIndex=0\r\n");
            }
            // The copy is started directly rather than through the shell, with the install folder
            // as working directory. The Process is kept so callers can stop it.
            Lansator = Process.Start(new ProcessStartInfo(exe) { WorkingDirectory = dest, UseShellExecute = false });
            stare.Text = Texte.Gata;
        }

        internal static void Dezinstaleaza(string dest)
        {
            // Any answer other than Yes, including closing the box, leaves everything in place.
            if (MessageBox.Show(string.Format(Texte.IntrebareDezinstalare, dest), Texte.Titlu, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            try
            {
                // The folder is deleted first. If that fails, the shortcut is left, the user is
                // told to close the game, and the final confirmation is not shown.
                if (Directory.Exists(dest)) Directory.Delete(dest, true);
                if (File.Exists(CaleScurtatura)) File.Delete(CaleScurtatura);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                MessageBox.Show(Texte.InchideJocul, Texte.Titlu, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            MessageBox.Show(Texte.Dezinstalat, Texte.Titlu);
        }
    }
}
