/*
 * xUnit tests of the setup window and its texts. Each test works in a temporary Mediu environment
 * and runs its form code inside Mediu.PeFir. CaleScurtatura is first redirected under that
 * environment's root, so no real desktop file is touched. The install test runs a failing install
 * and then a working one on the same window. The uninstall test answers No and then Yes, and the
 * text test switches the UI culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using EvvivanSetup;
using Xunit;

namespace Tests
{
    public class TesteInstalare
    {
        [Fact]
        public void Instalarea_copiaza_launcherul_face_scurtatura_si_il_porneste()
        {
            using (var m = new Mediu(cuServer: false))
            {
                FereastraInstalare.CaleScurtatura = Path.Combine(m.Radacina, "Desktop", "Evvivan2.url");
                string stare = null, eroare = null;
                Mediu.PeFir(() =>
                {
                    var f = new FereastraInstalare();
                    // Un folder in care nu se poate scrie: sub un fisier.
                    f.folder.Text = Path.Combine(m.InJoc("evvivan_patch.cfg"), "Evvivan2");
                    f.Instaleaza();
                    eroare = f.stare.Text;
                    // evvivan_patch.cfg (127.0.0.1) e deja in folder: instalarea il pastreaza.
                    f.folder.Text = m.Joc;
                    f.Instaleaza();
                    stare = f.stare.Text;
                    // Lansator is killed so the launcher started by the install does not outlive
                    // the test.
                    f.Lansator.Kill();
                });
                Assert.Equal(Texte.EroareFolder, eroare);
                Assert.Equal(Texte.Gata, stare);
                Assert.Equal(File.ReadAllBytes(Mediu.Bin("SelsaVia.exe")), File.ReadAllBytes(m.InJoc("SelsaVia.exe")));
                Assert.Contains("URL=" + new Uri(m.InJoc("SelsaVia.exe")).AbsoluteUri, File.ReadAllLines(FereastraInstalare.CaleScurtatura));
                // The copy overwrites only SelsaVia.exe; files already in the folder remain.
                Assert.True(File.Exists(m.InJoc("evvivan_patch.cfg")));
            }
        }

        [Fact]
        public void Dezinstalarea_intreaba_si_sterge_doar_la_Da()
        {
            using (var m = new Mediu(cuServer: false))
            {
                FereastraInstalare.CaleScurtatura = Path.Combine(m.Radacina, "Evvivan2.url");
                File.WriteAllText(FereastraInstalare.CaleScurtatura, "[InternetShortcut]");
                // No runs first, so the Yes pass still finds the folder and the shortcut to
                // delete.
                foreach (var raspuns in new[] { DialogResult.No, DialogResult.Yes })
                    Mediu.PeFir(() =>
                    {
                        // Dezinstaleaza blocks in MessageBox.Show. This Forms timer keeps ticking
                        // inside the box's message loop and answers every open form whose type
                        // name is MessageBoxForm, including the final notice after Yes, until it
                        // is disposed.
                        var ceas = new System.Windows.Forms.Timer { Interval = 100 };
                        ceas.Tick += (s, e) =>
                        {
                            foreach (var f in Application.OpenForms.Cast<Form>().Where(x => x.GetType().Name == "MessageBoxForm").ToList())
                                f.DialogResult = raspuns;
                        };
                        ceas.Start();
                        FereastraInstalare.Dezinstaleaza(m.Joc);
                        ceas.Dispose();
                        // The folder and the shortcut survive only when the answer was No.
                        Assert.Equal(raspuns == DialogResult.No, Directory.Exists(m.Joc));
                        Assert.Equal(raspuns == DialogResult.No, File.Exists(FereastraInstalare.CaleScurtatura));
                    });
            }
        }

        [Fact]
        public void Textele_urmeaza_limba_Windows_cu_engleza_de_rezerva()
        {
            var cultura = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("cs-CZ");
                Texte.Alege();
                Assert.Equal("Instalovat", Texte.Instaleaza);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja-JP");
                Texte.Alege();
                Assert.Equal("Install", Texte.Instaleaza);
            }
            finally
            {
                // Alege runs again after the culture is restored, so later tests see the original
                // texts.
                Thread.CurrentThread.CurrentUICulture = cultura;
                Texte.Alege();
            }
        }
    }
}
