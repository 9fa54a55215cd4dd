/*
 * Starts the launcher window under a named mutex so that, normally, only one launcher process runs
 * at a time. There are two exceptions: a capture mode that draws the window to a PNG and exits,
 * and a restart after the launcher replaced its own executable, which waits for the old process to
 * release the mutex. Texte holds the user-facing strings for each language code. It picks the
 * active code from the game's config file or the Windows UI language, and it rewrites that file's
 * LANGUAGE line when the language changes. Main calls Alege before creating the window, so strings
 * come from the remembered or system language instead of the default "ro".
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SelsaVia
{
    static class Program
    {
        /// <summary>
        /// These native window calls are used only to bring an already running launcher to the
        /// front when a second copy starts.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr h);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr h, int cmd);

        [STAThread]
        static void Main(string[] args)
        {
            // Modul de captura pentru site: --captura fisier.png [setari] [eroare] [limba=cod]
            // Nu porneste actualizarea reala, doar deseneaza fereastra intr-un PNG.
            int ci = Array.FindIndex(args, a => a.Equals("--captura", StringComparison.OrdinalIgnoreCase));
            // Capture mode needs a file name right after the flag. Without one, startup continues
            // normally. This branch never touches the mutex, so it can run beside a normal
            // launcher.
            if (ci >= 0 && ci + 1 < args.Length)
            {
                string folderJoc = Path.GetDirectoryName(Application.ExecutablePath);
                Texte.Alege(folderJoc);
                string limba = args.FirstOrDefault(a => a.StartsWith("limba=", StringComparison.OrdinalIgnoreCase));
                // "limba=de" gives "de" after Substring(6). Codes missing from Coduri are ignored
                // and the config or system choice stays.
                if (limba != null && Texte.Coduri.Contains(limba.Substring(6))) Texte.Cod = limba.Substring(6);
                // Auto-update and repair are off in capture mode. The "setari" and "eroare" tokens
                // select which screen variant gets drawn.
                var fereastra = new FereastraLauncher(folderJoc, false, false);
                fereastra.Captura(args[ci + 1], args.Contains("setari"), args.Contains("eroare"));
                return;
            }

            // O singura instanta a lansatorului, ca doua procese sa nu
            // actualizeze aceleasi fisiere in acelasi timp.
            //
            // Exceptia: launcherul inlocuieste propriul fisier si este
            // repornit cu --dupa-actualizare cand a terminat.
            using (var unic = new System.Threading.Mutex(true, "Evvivan2Launcher_unic", out bool primul))
            {
                // primul is false when another process already created the mutex. In that case
                // this process does not own it and must either hand off or wait.
                if (!primul)
                {
                    // After a self-update the new launcher waits up to 15 seconds for the old one
                    // to exit and gives up if it does not. An AbandonedMutexException means the
                    // old owner ended without releasing the mutex, and the wait still acquires it,
                    // so startup continues.
                    bool dupaActualizare = args.Any(a => a.Equals("--dupa-actualizare", StringComparison.OrdinalIgnoreCase));
                    if (!dupaActualizare)
                    {
                        // Aducem in fata fereastra lansatorului care exista deja.
                        var altele = System.Diagnostics.Process.GetProcessesByName(
                            System.Diagnostics.Process.GetCurrentProcess().ProcessName);
                        // Looks for another process with the same name that has a main window. The
                        // current process is excluded by Id.
                        var cealalta = altele.FirstOrDefault(p => p.Id
                            != System.Diagnostics.Process.GetCurrentProcess().Id
                            && p.MainWindowHandle != IntPtr.Zero);
                        // When no such window is found, for example because the other instance has
                        // not shown it yet, this copy still exits without opening a window.
                        if (cealalta != null)
                        {
                            ShowWindow(cealalta.MainWindowHandle, 9);
                            SetForegroundWindow(cealalta.MainWindowHandle);
                        }
                        return;
                    }
                    // Asteptam pana iese instanta veche.
                    try { if (!unic.WaitOne(TimeSpan.FromSeconds(15))) return; }
                    catch (System.Threading.AbandonedMutexException) { }
                }

                string folder = Path.GetDirectoryName(Application.ExecutablePath);
                // Relative paths then resolve against the launcher's folder. CaleLocala also falls
                // back to the current directory when Folder is empty.
                Directory.SetCurrentDirectory(folder);

                // Copia de la actualizarea precedenta (exe.vechi).
                string vechi = Application.ExecutablePath + ".vechi";
                // The old executable may still be locked by the exiting process, so deletion is
                // retried up to 20 times with a 250 ms pause after each failure, roughly 5 seconds
                // in total.
                for (int i = 0; i < 20 && File.Exists(vechi); i++)
                {
                    try { File.Delete(vechi); }
                    catch { System.Threading.Thread.Sleep(250); }
                }

                Texte.Alege(folder);
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // Flags are matched case-insensitively anywhere in the arguments and passed
                // straight to the window.
                bool auto = args.Any(a => a.Equals("--auto", StringComparison.OrdinalIgnoreCase));
                bool repara = args.Any(a => a.Equals("--repara", StringComparison.OrdinalIgnoreCase));
                // The finally block releases the mutex even if the window throws. ReleaseMutex
                // throws when this thread does not own it, and the catch keeps that from escaping
                // at exit.
                try { Application.Run(new FereastraLauncher(folder, auto, repara)); }
                finally { try { unic.ReleaseMutex(); } catch { } }
            }
        }
    }

    // ------------------------------------------------------------------ texte
    static class Texte
    {
        /// <summary>
        /// Active language code, used as the key into T and CuvantClient. Alege or Schimba normally
        /// set it, and both only pick keys present in T.
        /// </summary>
        public static string Cod = "ro";

        /// <summary>
        /// Each array holds 16 strings in a fixed order that the properties below read by index, so
        /// every language must keep the same order and length. Entries 7, 8, 11 and 12 are format
        /// strings with {0} or {1} placeholders, and Patcher passes a relative path into 11 and 12.
        /// </summary>
        static readonly System.Collections.Generic.Dictionary<string, string[]> T = new System.Collections.Generic.Dictionary<string, string[]>
        {
            ["ro"] = new[] { "Joacă", "Setări", "Verifică fișierele", "Noutăți", "Nicio noutate deocamdată.", "Conectare la serverul de actualizări...", "Se verifică fișierele...", "Se descarcă {0}", "{0} din {1} fișiere", "Jocul este actualizat. Spor la joc!", "Serverul de actualizări nu răspunde. Verifică internetul și încearcă din nou.", "Nu pot scrie {0}. Închide jocul și încearcă din nou.", "Fișier stricat la descărcare: {0}. Încearcă din nou.", "Reîncearcă", "Se actualizează launcherul...", "Pornește jocul..." },
            ["en"] = new[] { "Play", "Settings", "Check files", "News", "No news yet.", "Connecting to the update server...", "Checking files...", "Downloading {0}", "{0} of {1} files", "The game is up to date. Have fun!", "The update server is not responding. Check your internet connection and try again.", "Cannot write {0}. Close the game and try again.", "File damaged while downloading: {0}. Try again.", "Retry", "Updating the launcher...", "Starting the game..." },
            ["de"] = new[] { "Spielen", "Einstellungen", "Dateien prüfen", "Neuigkeiten", "Noch keine Neuigkeiten.", "Verbindung zum Update-Server...", "Dateien werden geprüft...", "Lade {0} herunter", "{0} von {1} Dateien", "Das Spiel ist aktuell. Viel Spaß!", "Der Update-Server antwortet nicht. Prüfe deine Internetverbindung und versuche es erneut.", "{0} kann nicht geschrieben werden. Schließe das Spiel und versuche es erneut.", "Datei beim Herunterladen beschädigt: {0}. Versuche es erneut.", "Erneut versuchen", "Der Launcher wird aktualisiert...", "Das Spiel wird gestartet..." },
            ["es"] = new[] { "Jugar", "Ajustes", "Comprobar archivos", "Novedades", "Aún no hay novedades.", "Conectando al servidor de actualizaciones...", "Comprobando archivos...", "Descargando {0}", "{0} de {1} archivos", "El juego está actualizado. ¡Diviértete!", "El servidor de actualizaciones no responde. Revisa tu conexión e inténtalo de nuevo.", "No se puede escribir {0}. Cierra el juego e inténtalo de nuevo.", "Archivo dañado al descargar: {0}. Inténtalo de nuevo.", "Reintentar", "Actualizando el launcher...", "Iniciando el juego..." },
            ["fr"] = new[] { "Jouer", "Paramètres", "Vérifier les fichiers", "Nouveautés", "Aucune nouveauté pour le moment.", "Connexion au serveur de mise à jour...", "Vérification des fichiers...", "Téléchargement de {0}", "{0} sur {1} fichiers", "Le jeu est à jour. Bon jeu !", "Le serveur de mise à jour ne répond pas. Vérifie ta connexion et réessaie.", "Impossible d'écrire {0}. Ferme le jeu et réessaie.", "Fichier endommagé pendant le téléchargement : {0}. Réessaie.", "Réessayer", "Mise à jour du launcher...", "Lancement du jeu..." },
            ["hu"] = new[] { "Játék", "Beállítások", "Fájlok ellenőrzése", "Hírek", "Még nincsenek hírek.", "Kapcsolódás a frissítési szerverhez...", "Fájlok ellenőrzése...", "Letöltés: {0}", "{0} / {1} fájl", "A játék naprakész. Jó játékot!", "A frissítési szerver nem válaszol. Ellenőrizd az internetet, és próbáld újra.", "Nem írható: {0}. Zárd be a játékot, és próbáld újra.", "Letöltés közben sérült fájl: {0}. Próbáld újra.", "Újra", "A launcher frissül...", "A játék indul..." },
            ["it"] = new[] { "Gioca", "Impostazioni", "Verifica file", "Novità", "Ancora nessuna novità.", "Connessione al server degli aggiornamenti...", "Verifica dei file...", "Download di {0}", "{0} di {1} file", "Il gioco è aggiornato. Buon divertimento!", "Il server degli aggiornamenti non risponde. Controlla la connessione e riprova.", "Impossibile scrivere {0}. Chiudi il gioco e riprova.", "File danneggiato durante il download: {0}. Riprova.", "Riprova", "Aggiornamento del launcher...", "Avvio del gioco..." },
            ["pl"] = new[] { "Graj", "Ustawienia", "Sprawdź pliki", "Nowości", "Na razie brak nowości.", "Łączenie z serwerem aktualizacji...", "Sprawdzanie plików...", "Pobieranie {0}", "{0} z {1} plików", "Gra jest aktualna. Miłej zabawy!", "Serwer aktualizacji nie odpowiada. Sprawdź internet i spróbuj ponownie.", "Nie można zapisać {0}. Zamknij grę i spróbuj ponownie.", "Plik uszkodzony podczas pobierania: {0}. Spróbuj ponownie.", "Ponów", "Aktualizacja launchera...", "Uruchamianie gry..." },
            ["pt"] = new[] { "Jogar", "Definições", "Verificar ficheiros", "Novidades", "Ainda não há novidades.", "A ligar ao servidor de atualizações...", "A verificar ficheiros...", "A transferir {0}", "{0} de {1} ficheiros", "O jogo está atualizado. Diverte-te!", "O servidor de atualizações não responde. Verifica a ligação e tenta de novo.", "Não é possível escrever {0}. Fecha o jogo e tenta de novo.", "Ficheiro danificado na transferência: {0}. Tenta de novo.", "Tentar de novo", "A atualizar o launcher...", "A iniciar o jogo..." },
            ["tr"] = new[] { "Oyna", "Ayarlar", "Dosyaları denetle", "Haberler", "Henüz haber yok.", "Güncelleme sunucusuna bağlanılıyor...", "Dosyalar denetleniyor...", "{0} indiriliyor", "{0} / {1} dosya", "Oyun güncel. İyi eğlenceler!", "Güncelleme sunucusu yanıt vermiyor. İnternetini kontrol edip tekrar dene.", "{0} yazılamıyor. Oyunu kapatıp tekrar dene.", "İndirme sırasında bozuk dosya: {0}. Tekrar dene.", "Tekrar dene", "Launcher güncelleniyor...", "Oyun başlatılıyor..." },
            ["cz"] = new[] { "Hrát", "Nastavení", "Zkontrolovat soubory", "Novinky", "Zatím žádné novinky.", "Připojování k aktualizačnímu serveru...", "Kontrola souborů...", "Stahování {0}", "{0} z {1} souborů", "Hra je aktuální. Hodně zábavy!", "Aktualizační server neodpovídá. Zkontroluj internet a zkus to znovu.", "Nelze zapsat {0}. Zavři hru a zkus to znovu.", "Soubor se při stahování poškodil: {0}. Zkus to znovu.", "Zkusit znovu", "Aktualizace launcheru...", "Spouštění hry..." },
        };

        // Codurile de limba. „cz" nu este cod ISO; jocul asteapta Language=cz.
        public static readonly string[] Coduri = new[] { "cz", "de", "en", "es", "fr", "hu", "it", "pl", "pt", "ro", "tr" };

        /// <summary>Cuvantul „Client" in limba aleasa.</summary>
        static readonly System.Collections.Generic.Dictionary<string, string> CuvantClient = new System.Collections.Generic.Dictionary<string, string>
        {
            ["ro"] = "Client", ["en"] = "Client", ["de"] = "Client", ["es"] = "Cliente",
            ["fr"] = "Client", ["hu"] = "Kliens", ["it"] = "Client", ["pl"] = "Klient",
            ["pt"] = "Cliente", ["tr"] = "\u0130stemci", ["cz"] = "Klient",
        };

        /// <summary>
        /// Throws KeyNotFoundException if Cod has no entry here. Adding a language therefore needs
        /// a row in T, in Coduri and in this dictionary.
        /// </summary>
        public static string Client => CuvantClient[Cod];

        /// <summary>
        /// Indexes 0 to 15 follow the array order in T: button labels first, then status lines,
        /// error messages and launcher messages.
        /// </summary>
        public static string Joaca { get { return T[Cod][0]; } }
        public static string Setari { get { return T[Cod][1]; } }
        public static string Repara { get { return T[Cod][2]; } }
        public static string Noutati { get { return T[Cod][3]; } }
        public static string FaraStiri { get { return T[Cod][4]; } }
        public static string Conectare { get { return T[Cod][5]; } }
        public static string Verific { get { return T[Cod][6]; } }
        public static string Descarc { get { return T[Cod][7]; } }
        public static string Fisiere { get { return T[Cod][8]; } }
        public static string Gata { get { return T[Cod][9]; } }
        public static string EroareConexiune { get { return T[Cod][10]; } }
        /// <summary>
        /// Filled with string.Format and the relative path of the file that could not be moved into
        /// place.
        /// </summary>
        public static string EroareScriere { get { return T[Cod][11]; } }
        public static string EroareHash { get { return T[Cod][12]; } }
        public static string Reincearca { get { return T[Cod][13]; } }
        public static string ActualizezLauncher { get { return T[Cod][14]; } }
        public static string Pornesc { get { return T[Cod][15]; } }

        /// <summary>
        /// Daca game1.cfg exista dar nu are linia LANGUAGE (de ex. a venit de pe
        /// server dupa o actualizare), o scriem cu limba aleasa.
        /// </summary>
        public static void AsiguraLimba(string folderJoc)
        {
            // Adds the current language to the game config only when the file exists and has no
            // LANGUAGE line. An existing line is left as is, and any error is ignored.
            try
            {
                string cfg = Path.Combine(folderJoc, "game1.cfg");
                if (!File.Exists(cfg)) return;
                bool areLinia = File.ReadAllLines(cfg)
                    .Any(l => l.TrimStart().StartsWith("LANGUAGE", StringComparison.OrdinalIgnoreCase));
                // Schimba also reassigns Cod to the same value, so only the file changes here.
                if (!areLinia) Schimba(Cod, folderJoc);
            }
            catch { }
        }

        /// <summary>Schimba limba jocului: rescrie doar linia LANGUAGE din game1.cfg.</summary>
        public static void Schimba(string cod, string folderJoc)
        {
            // Unknown codes leave both Cod and the config file unchanged.
            if (!T.ContainsKey(cod)) return;
            // Cod is set before the file is touched, so the launcher's own language changes even
            // if writing the config fails.
            Cod = cod;
            try
            {
                string cfg = Path.Combine(folderJoc, "game1.cfg");
                var linii = File.Exists(cfg) ? new System.Collections.Generic.List<string>(File.ReadAllLines(cfg))
                                             : new System.Collections.Generic.List<string>();
                // Only the first line starting with LANGUAGE, after leading whitespace, is
                // replaced. Any later duplicates stay. With no match the line is appended, and the
                // file is created if it did not exist.
                int i = linii.FindIndex(l => l.TrimStart().StartsWith("LANGUAGE", StringComparison.OrdinalIgnoreCase));
                // Key and value are separated by tabs, which Alege accepts because it splits on
                // spaces and tabs.
                string nou = "LANGUAGE\t\t\t\t" + cod;
                if (i >= 0) linii[i] = nou; else linii.Add(nou);
                File.WriteAllLines(cfg, linii);
            }
            catch { }
        }

        /// <summary>
        /// Chooses Cod from the game config first, then from the Windows UI language, and finally
        /// falls back to "en".
        /// </summary>
        public static void Alege(string folderJoc)
        {
            // Mai intai game1.cfg: acolo l-am ales data trecuta.
            string cod = null;
            try
            {
                string cfg = Path.Combine(folderJoc, "game1.cfg");
                if (File.Exists(cfg))
                {
                    // The loop does not stop at a match, so the last LANGUAGE line wins.
                    // "LANGUAGE\t\t\t\tDE" splits into ["LANGUAGE", "DE"] and gives "de".
                    foreach (string l in File.ReadAllLines(cfg))
                    {
                        var p = l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        if (p.Length >= 2 && p[0].Equals("LANGUAGE", StringComparison.OrdinalIgnoreCase))
                            cod = p[1].ToLowerInvariant();
                    }
                }
            }
            catch { }
            if (cod == null)
            {
                // Uses the two-letter ISO name, so a Czech Windows reports "cs", which is mapped
                // to the game's "cz" code.
                cod = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant();
                // Windows: cs = Ceha (jocul: Language=cz).
                if (cod == "cs") cod = "cz";
            }
            // A config or system code without a string table, for example "ja", falls back to
            // English.
            Cod = T.ContainsKey(cod) ? cod : "en";
        }
    }
}
