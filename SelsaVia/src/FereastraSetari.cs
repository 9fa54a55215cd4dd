/*
 * A settings dialog over the ConfigJoc of the game folder. The constructor lays out grouped rows
 * of a label plus a control and fills each control from the config, clamping or defaulting values
 * the control cannot show. Salveaza writes every control back under the same keys and saves once.
 * It then switches the language through Texte.Schimba if another code was picked, and closes with
 * OK. Cancel closes without writing anything.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace SelsaVia
{
    // ------------------------------------------------------ setarile jocului
    /// <summary>Dialogul de setari: citeste si scrie game1.cfg prin ConfigJoc.</summary>
    sealed class FereastraSetari : Form
    {
        // WINDOWED pentru Fereastra, EcranComplet, FaraMargini.
        static readonly int[] Moduri = { 1, 0, 2 };

        readonly string folder;
        readonly ConfigJoc cfg;
        /// <summary>
        /// All lists are DropDownList, so a selection is always one of the items and Salveaza can
        /// cast it to string.
        /// </summary>
        internal readonly ComboBox rezolutie = Lista(), frecventa = Lista(), modAfisare = Lista(), distanta = Lista(), umbre = Lista(), limba = Lista();
        /// <summary>
        /// Gamma runs from 0 to 10; the two volumes are shown as percentages from 0 to 100.
        /// </summary>
        internal readonly TrackBar luminozitate = Bara(10), muzica = Bara(100), efecte = Bara(100);
        internal readonly CheckBox antialiasing = new CheckBox(), tnl = new CheckBox(), ime = new CheckBox(), cursor = new CheckBox();
        internal readonly Button salveaza = new Button { Location = new Point(376, 370), Size = new Size(100, 30) };
        /// <summary>
        /// Only Cancel carries a DialogResult. Save closes the dialog by setting OK at the end of
        /// Salveaza, so an exception before that leaves the dialog open.
        /// </summary>
        internal readonly Button anuleaza = new Button { Location = new Point(484, 370), Size = new Size(100, 30), DialogResult = DialogResult.Cancel };

        static ComboBox Lista() { return new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 130 }; }
        static TrackBar Bara(int max) { return new TrackBar { Maximum = max, Width = 140, TickStyle = TickStyle.None }; }

        public FereastraSetari(string folder)
        {
            this.folder = folder;
            cfg = new ConfigJoc(folder);
            Text = TS.Titlu;
            ClientSize = new Size(596, 412);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            var afisare = Grup(TS.Afisare, 12, 12, 165);
            Rand(afisare, TS.Rezolutie, rezolutie, 22);
            Rand(afisare, TS.Frecventa, frecventa, 52);
            Rand(afisare, TS.ModAfisare, modAfisare, 82);
            Rand(afisare, TS.Luminozitate, luminozitate, 114);
            var sunet = Grup(TS.Sunet, 304, 12, 165);
            Rand(sunet, TS.Muzica, muzica, 22);
            Rand(sunet, TS.Efecte, efecte, 72);
            var grafica = Grup(TS.Grafica, 12, 185, 180);
            Rand(grafica, TS.Distanta, distanta, 22);
            Rand(grafica, TS.Umbre, umbre, 52);
            var bife = new[] { antialiasing, tnl, ime, cursor };
            var texte = new[] { TS.Antialiasing, TS.Tnl, TS.Ime, TS.Cursor };
            for (int i = 0; i < bife.Length; i++)
            {
                bife[i].Text = texte[i];
                // The four boxes sit at y 82, 105, 128 and 151, below the two list rows at 22 and
                // 52 and inside the group, which is 180 high.
                bife[i].Location = new Point(12, 82 + 23 * i);
                bife[i].Size = new Size(260, 22);
                grafica.Controls.Add(bife[i]);
            }
            var joc = Grup(TS.Joc, 304, 185, 60);
            Rand(joc, TS.Limba, limba, 22);
            salveaza.Text = TS.Salveaza;
            anuleaza.Text = TS.Anuleaza;
            salveaza.Click += (s, e) => Salveaza();
            Controls.AddRange(new Control[] { salveaza, anuleaza });
            AcceptButton = salveaza;
            CancelButton = anuleaza;

            // Rezolutia: ecranul, cateva obisnuite si cea din fisier.
            var ecran = Screen.PrimaryScreen.Bounds.Size;
            // Built in the same "W x H" form as the list items, so Distinct and SelectedItem match
            // by string. With no WIDTH or HEIGHT and a 1920 × 1080 screen, the value appears only
            // once.
            string acum = cfg.Int("WIDTH", ecran.Width) + " x " + cfg.Int("HEIGHT", ecran.Height);
            rezolutie.Items.AddRange(new[] { ecran.Width + " x " + ecran.Height, "1024 x 768", "1280 x 720", "1366 x 768", "1600 x 900", "1920 x 1080", acum }
                .Distinct().Cast<object>().ToArray());
            rezolutie.SelectedItem = acum;

            frecventa.Items.AddRange(new object[] { TS.Automat, "60", "75", "120", "144" });
            int hz = cfg.Int("FREQUENCY", 0);
            // A saved rate missing from the list, such as 165, is appended so it stays selectable.
            // A rate of 0 or less selects Automat at index 0.
            if (hz > 0 && !frecventa.Items.Contains(hz.ToString())) frecventa.Items.Add(hz.ToString());
            frecventa.SelectedIndex = hz > 0 ? frecventa.Items.IndexOf(hz.ToString()) : 0;

            modAfisare.Items.AddRange(new object[] { TS.Fereastra, TS.EcranComplet, TS.FaraMargini });
            // Moduri maps list index to WINDOWED: index 0 is 1, index 1 is 0 and index 2 is 2. An
            // unknown value gives -1, which is raised to 0.
            modAfisare.SelectedIndex = Math.Max(0, Array.IndexOf(Moduri, cfg.Int("WINDOWED", 1)));
            // Values are clamped because TrackBar.Value and SelectedIndex throw outside their
            // range.
            luminozitate.Value = Intre(cfg.Int("GAMMA", 5), 0, 10);
            // Volumes are stored as 0..1, so 0.35 shows as 35; 1.7 would give 170 and is clamped
            // to 100.
            muzica.Value = Intre((int)Math.Round(cfg.Float("MUSIC_VOLUME", 1) * 100), 0, 100);
            efecte.Value = Intre((int)Math.Round(cfg.Float("SOUND_VOLUME", 1) * 100), 0, 100);

            distanta.Items.AddRange(new object[] { TS.Aproape, TS.Medie, TS.Departe });
            distanta.SelectedIndex = Intre(cfg.Int("VIEW_DISTANCE", 2), 0, 2);
            umbre.Items.AddRange(new object[] { TS.Oprit, TS.Aproape, TS.Medie, TS.Departe, TS.Ultra });
            // Shadow index 0 is Oprit; indices 1 to 4 reuse the three distance labels and then
            // Ultra.
            umbre.SelectedIndex = Intre(cfg.Int("SHADOW_LEVEL", 2), 0, 4);
            // Only the exact value 1 checks a box; any other value leaves it clear.
            antialiasing.Checked = cfg.Int("ANTIALIASING", 0) == 1;
            tnl.Checked = cfg.Int("TNL", 1) == 1;
            ime.Checked = cfg.Int("USE_IME", 0) == 1;
            cursor.Checked = cfg.Int("SOFTWARE_CURSOR", 0) == 1;

            limba.Items.AddRange(Texte.Coduri);
            limba.SelectedItem = Texte.Cod;
        }

        /// <summary>
        /// For example, Intre(12, 0, 10) is 10 and Intre(-3, 0, 10) is 0.
        /// </summary>
        static int Intre(int v, int min, int max) { return Math.Max(min, Math.Min(max, v)); }

        GroupBox Grup(string titlu, int x, int y, int h)
        {
            var g = new GroupBox { Text = titlu, Location = new Point(x, y), Size = new Size(280, h) };
            Controls.Add(g);
            return g;
        }

        static void Rand(GroupBox g, string eticheta, Control c, int y)
        {
            // The label sits 3 pixels lower than the control so its text lines up; every control
            // starts at x 138 within the group.
            g.Controls.Add(new Label { Text = eticheta, Location = new Point(12, y + 3), Size = new Size(124, 20) });
            c.Location = new Point(138, y);
            g.Controls.Add(c);
        }

        void Salveaza()
        {
            // "1366 x 768" splits on 'x' into "1366 " and " 768", which are trimmed before
            // writing.
            var wh = ((string)rezolutie.SelectedItem).Split('x');
            cfg.Set("WIDTH", wh[0].Trim());
            cfg.Set("HEIGHT", wh[1].Trim());
            // Index 0 is Automat and writes 0; every other item is a number string.
            cfg.Set("FREQUENCY", frecventa.SelectedIndex <= 0 ? 0 : int.Parse((string)frecventa.SelectedItem));
            cfg.Set("WINDOWED", Moduri[modAfisare.SelectedIndex]);
            cfg.Set("GAMMA", luminozitate.Value);
            // Invariant culture keeps the decimal point, so 35 writes 0.35 rather than 0,35 under
            // a comma locale.
            cfg.Set("MUSIC_VOLUME", (muzica.Value / 100f).ToString(CultureInfo.InvariantCulture));
            cfg.Set("SOUND_VOLUME", (efecte.Value / 100f).ToString(CultureInfo.InvariantCulture));
            cfg.Set("VIEW_DISTANCE", distanta.SelectedIndex);
            cfg.Set("SHADOW_LEVEL", umbre.SelectedIndex);
            cfg.Set("ANTIALIASING", antialiasing.Checked ? 1 : 0);
            cfg.Set("TNL", tnl.Checked ? 1 : 0);
            cfg.Set("USE_IME", ime.Checked ? 1 : 0);
            cfg.Set("SOFTWARE_CURSOR", cursor.Checked ? 1 : 0);
            cfg.Scrie();
            string cod = (string)limba.SelectedItem;
            // The language changes only after the config has been written, and only when a
            // different code was chosen.
            if (cod != Texte.Cod) Texte.Schimba(cod, folder);
            // Setting DialogResult on a modal form closes it, and the caller then reapplies its
            // texts.
            DialogResult = DialogResult.OK;
        }
    }
}
