/*
 * Holds a fixed table of installer texts keyed by two-letter language code, where every language
 * maps to an array of 13 strings in the same slot order. One static field points at the active
 * array and starts on English. Alege replaces it according to the current Windows UI culture, and
 * falls back to English when that language has no entry. Each read-only property returns one fixed
 * slot from whichever array is active at that moment. Calling Alege before the properties are read
 * is what picks the language, and without that call every text comes out in English.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvvivanSetup
{
    // Textele instalatorului in 10 limbi, cu engleza ca rezerva. Programul alege
    // singur limba dupa setarile calculatorului (limba interfetei Windows).
    static class Texte
    {
        // Ordinea textelor in fiecare limba:
        // 0 = "Folderul jocului", 1 = "Schimbă...", 2 = "Scurtătură pe Desktop",
        // 3 = "Instalează", 4 = "Se instalează...", 5 = "Gata! Launcher-ul descarcă
        // acum jocul (aproximativ 1 GB).", 6 = "Nu pot scrie în acest folder...",
        // 7 = "Nu e destul loc pe disc...", 8 = "Închide launcher-ul și jocul...",
        // 9 = "Dezinstalezi Evvivan2? Se șterge folderul jocului:\n{0}",
        // 10 = "Evvivan2 a fost dezinstalat.",
        // 11 = "Alege folderul în care se instalează Evvivan2",
        // 12 = "Instalare Evvivan2"

        static readonly Dictionary<string, string[]> T = new Dictionary<string, string[]>
        {
            ["ro"] = new[] { "Folderul jocului", "Schimbă...", "Scurtătură pe Desktop", "Instalează", "Se instalează...",
                "Gata! Launcher-ul descarcă acum jocul (aproximativ 1 GB).", "Nu pot scrie în acest folder. Alege altul, de exemplu C:\\Evvivan2.", "Nu e destul loc pe disc. Trebuie aproximativ 2 GB liberi.", "Închide launcher-ul și jocul Evvivan2, apoi încearcă din nou.", "Dezinstalezi Evvivan2? Se șterge folderul jocului:\n{0}", "Evvivan2 a fost dezinstalat.",
                "Alege folderul în care se instalează Evvivan2", "Instalare Evvivan2" },
            ["en"] = new[] { "Game folder", "Change...", "Desktop shortcut", "Install", "Installing...",
                "Done! The launcher is now downloading the game (about 1 GB).", "Cannot write to this folder. Choose another one, for example C:\\Evvivan2.", "Not enough disk space. About 2 GB of free space is needed.", "Close the Evvivan2 launcher and game, then try again.", "Uninstall Evvivan2? The game folder will be deleted:\n{0}", "Evvivan2 has been uninstalled.",
                "Choose the folder where Evvivan2 will be installed", "Evvivan2 Setup" },
            ["de"] = new[] { "Spielordner", "Ändern...", "Desktop-Verknüpfung", "Installieren", "Wird installiert...",
                "Fertig! Der Launcher lädt jetzt das Spiel herunter (ca. 1 GB).", "In diesen Ordner kann nicht geschrieben werden. Wähle einen anderen, zum Beispiel C:\\Evvivan2.", "Nicht genug Speicherplatz. Etwa 2 GB werden benötigt.", "Schließe den Evvivan2-Launcher und das Spiel und versuche es erneut.", "Evvivan2 deinstallieren? Der Spielordner wird gelöscht:\n{0}", "Evvivan2 wurde deinstalliert.",
                "Wähle den Ordner, in den Evvivan2 installiert wird", "Evvivan2 Installation" },
            ["es"] = new[] { "Carpeta del juego", "Cambiar...", "Acceso directo en el escritorio", "Instalar", "Instalando...",
                "¡Listo! El launcher está descargando el juego (aprox. 1 GB).", "No se puede escribir en esta carpeta. Elige otra, por ejemplo C:\\Evvivan2.", "No hay suficiente espacio en el disco. Se necesitan unos 2 GB libres.", "Cierra el launcher y el juego Evvivan2 e inténtalo de nuevo.", "¿Desinstalar Evvivan2? Se borrará la carpeta del juego:\n{0}", "Evvivan2 se ha desinstalado.",
                "Elige la carpeta donde se instalará Evvivan2", "Instalación de Evvivan2" },
            ["fr"] = new[] { "Dossier du jeu", "Modifier...", "Raccourci sur le Bureau", "Installer", "Installation...",
                "Terminé ! Le launcher télécharge maintenant le jeu (environ 1 Go).", "Impossible d'écrire dans ce dossier. Choisis-en un autre, par exemple C:\\Evvivan2.", "Pas assez d'espace disque. Il faut environ 2 Go libres.", "Ferme le launcher et le jeu Evvivan2, puis réessaie.", "Désinstaller Evvivan2 ? Le dossier du jeu sera supprimé :\n{0}", "Evvivan2 a été désinstallé.",
                "Choisis le dossier où installer Evvivan2", "Installation de Evvivan2" },
            ["hu"] = new[] { "A játék mappája", "Módosítás...", "Parancsikon az asztalon", "Telepítés", "Telepítés...",
                "Kész! A launcher most tölti le a játékot (kb. 1 GB).", "Ebbe a mappába nem lehet írni. Válassz másikat, például C:\\Evvivan2.", "Nincs elég hely a lemezen. Kb. 2 GB szabad hely kell.", "Zárd be a Evvivan2 launchert és a játékot, majd próbáld újra.", "Eltávolítod a Evvivan2-t? A játék mappája törlődik:\n{0}", "A Evvivan2 eltávolítva.",
                "Válaszd ki a mappát, ahová a Evvivan2 települ", "Evvivan2 telepítő" },
            ["it"] = new[] { "Cartella del gioco", "Cambia...", "Collegamento sul desktop", "Installa", "Installazione...",
                "Fatto! Il launcher sta scaricando il gioco (circa 1 GB).", "Impossibile scrivere in questa cartella. Scegline un'altra, ad esempio C:\\Evvivan2.", "Spazio su disco insufficiente. Servono circa 2 GB liberi.", "Chiudi il launcher e il gioco Evvivan2, poi riprova.", "Disinstallare Evvivan2? La cartella del gioco verrà eliminata:\n{0}", "Evvivan2 è stato disinstallato.",
                "Scegli la cartella in cui installare Evvivan2", "Installazione di Evvivan2" },
            ["pt"] = new[] { "Pasta do jogo", "Alterar...", "Atalho no ambiente de trabalho", "Instalar", "A instalar...",
                "Pronto! O launcher está a transferir o jogo (cerca de 1 GB).", "Não é possível escrever nesta pasta. Escolhe outra, por exemplo C:\\Evvivan2.", "Espaço em disco insuficiente. São precisos cerca de 2 GB livres.", "Fecha o launcher e o jogo Evvivan2 e tenta de novo.", "Desinstalar o Evvivan2? A pasta do jogo será apagada:\n{0}", "O Evvivan2 foi desinstalado.",
                "Escolhe a pasta onde instalar o Evvivan2", "Instalação do Evvivan2" },
            ["tr"] = new[] { "Oyun klasörü", "Değiştir...", "Masaüstü kısayolu", "Kur", "Kuruluyor...",
                "Tamam! Launcher şimdi oyunu indiriyor (yaklaşık 1 GB).", "Bu klasöre yazılamıyor. Başka bir klasör seç, örneğin C:\\Evvivan2.", "Diskte yeterli yer yok. Yaklaşık 2 GB boş alan gerekiyor.", "Evvivan2 launcher'ını ve oyunu kapat, sonra tekrar dene.", "Evvivan2 kaldırılsın mı? Oyun klasörü silinecek:\n{0}", "Evvivan2 kaldırıldı.",
                "Evvivan2'nin kurulacağı klasörü seç", "Evvivan2 Kurulumu" },
            ["cz"] = new[] { "Složka hry", "Změnit...", "Zástupce na ploše", "Instalovat", "Instaluje se...",
                "Hotovo! Launcher teď stahuje hru (asi 1 GB).", "Do této složky nelze zapisovat. Vyber jinou, například C:\\Evvivan2.", "Na disku není dost místa. Je potřeba asi 2 GB volného místa.", "Zavři launcher a hru Evvivan2 a zkus to znovu.", "Odinstalovat Evvivan2? Složka hry bude smazána:\n{0}", "Evvivan2 byl odinstalován.",
                "Vyber složku, kam se Evvivan2 nainstaluje", "Instalace Evvivan2" }
        };

        /// <summary>
        /// Starts as the English array so the properties already return usable text before Alege
        /// runs. It holds a reference to an array stored in T, so the properties read straight from
        /// the table. Reassigning this field is the only state change the class makes.
        /// </summary>
        static string[] Curente = T["en"];

        // Alege textele dupa limba Windows (codul ISO al cehei e "cs", in dictionar cheia e "cz").
        public static void Alege()
        {
            // TwoLetterISOLanguageName drops the region, so regional variants share one entry:
            // ro-RO gives "ro" and de-AT gives "de". Lowercasing keeps the lookup in line with the
            // lowercase keys of T.
            string cod = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant();
            // Without this remap a Czech Windows would fall through to English, because the lookup
            // below only knows the key "cz".
            if (cod == "cs") cod = "cz";
            // Receives the array found by TryGetValue. It is left unset when the key is missing,
            // which is why the ternary below checks the result instead of using it directly.
            string[] gasit;
            // Example: pt-BR gives "pt" and selects the single Portuguese array, while ja-JP gives
            // "ja", which is not a key, so English is used. Each call reassigns Curente, so
            // calling again after the UI culture changes switches the language of text read
            // afterwards.
            Curente = T.TryGetValue(cod, out gasit) ? gasit : T["en"];
        }

        /// <summary>
        /// Every property indexes the active array at the slot listed in the order comment above. A
        /// new language must supply its strings in exactly that order, or the labels get swapped
        /// without any error.
        /// </summary>
        public static string Folder { get { return Curente[0]; } }
        public static string Schimba { get { return Curente[1]; } }
        public static string Scurtatura { get { return Curente[2]; } }
        public static string Instaleaza { get { return Curente[3]; } }
        public static string SeInstaleaza { get { return Curente[4]; } }
        /// <summary>
        /// The sizes mentioned in this slot and the next are just part of the translated text.
        /// Nothing in this class checks them against a real download or disk size.
        /// </summary>
        public static string Gata { get { return Curente[5]; } }
        public static string EroareFolder { get { return Curente[6]; } }
        public static string Spatiu { get { return Curente[7]; } }
        public static string InchideJocul { get { return Curente[8]; } }
        /// <summary>
        /// This text contains the placeholder {0} for the game folder path. It has to go through
        /// string.Format with that path, otherwise the literal {0} is shown to the user.
        /// </summary>
        public static string IntrebareDezinstalare { get { return Curente[9]; } }
        public static string Dezinstalat { get { return Curente[10]; } }
        public static string AlegeFolder { get { return Curente[11]; } }
        /// <summary>
        /// Slot 12 is the highest index read. Any language array shorter than 13 entries makes this
        /// property throw IndexOutOfRangeException once that language is active.
        /// </summary>
        public static string Titlu { get { return Curente[12]; } }
    }
}
