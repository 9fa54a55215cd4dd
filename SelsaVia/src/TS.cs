/*
 * Supplies translated labels for the settings dialog by mapping each public property to a fixed
 * index in a per-language string array. Every property read calls S, which looks up the language
 * code in Texte.Cod in the table T. If that code has no entry, S falls back to the English row.
 * Nothing is cached, so a change to the language code affects the very next read. Adding a label
 * means appending one string at the same position in every language array and adding a property
 * that passes that index.
 */
using System.Collections.Generic;
namespace SelsaVia
{
    // Translations for the launcher-side UI (settings dialog), picked by the current language code.
    internal static class TS
    {
        /// <summary>
        /// Returns the entry at position i for the active language. Callers are the properties
        /// below, which pass literal indices from 0 to 29, so no other index reaches this method.
        /// </summary>
        private static string S(int i)
        {
            // Keys use the dictionary's default case-sensitive comparer, so a code such as "DE"
            // misses and reads English. A code must also match a key exactly, for example "cz".
            // Example: code "de" with i = 17 returns "Speichern"; code "ja" with i = 17 falls back
            // to T["en"][17], which is "Save". A language absent from T therefore shows English
            // text instead of failing.
            return T.ContainsKey(Texte.Cod) ? T[Texte.Cod][i] : T["en"][i];
        }
        /// <summary>
        /// Each property's index is its position in the order list above T. Changing an index
        /// without moving the strings in every array would show the wrong label in all languages at
        /// once.
        /// </summary>
        public static string Titlu      { get { return S(0);  } }
        public static string Afisare    { get { return S(1);  } }
        public static string Rezolutie  { get { return S(2);  } }
        public static string Frecventa  { get { return S(3);  } }
        public static string ModAfisare { get { return S(4);  } }
        public static string Luminozitate { get { return S(5); } }
        public static string Sunet      { get { return S(6);  } }
        public static string Muzica     { get { return S(7);  } }
        public static string Efecte     { get { return S(8);  } }
        public static string Grafica    { get { return S(9);  } }
        public static string Distanta   { get { return S(10); } }
        public static string Umbre      { get { return S(11); } }
        public static string Antialiasing { get { return S(12); } }
        /// <summary>
        /// Each translation keeps the acronyms TNL and IME in parentheses, so only the surrounding
        /// word changes per language.
        /// </summary>
        public static string Tnl        { get { return S(13); } }
        public static string Ime        { get { return S(14); } }
        public static string Cursor     { get { return S(15); } }
        public static string Limba      { get { return S(16); } }
        /// <summary>
        /// Indices 17 and 18 hold the Save and Cancel texts, in that order, in every array.
        /// </summary>
        public static string Salveaza   { get { return S(17); } }
        public static string Anuleaza   { get { return S(18); } }
        /// <summary>
        /// Indices 19 to 22 hold, in the English row, Auto, Window, Fullscreen and Borderless.
        /// Their meaning depends on keeping this order identical in every language.
        /// </summary>
        public static string Automat    { get { return S(19); } }
        public static string Fereastra  { get { return S(20); } }
        public static string EcranComplet { get { return S(21); } }
        public static string FaraMargini  { get { return S(22); } }
        /// <summary>
        /// Indices 23 to 26 hold Near, Medium, Far and Off. Some languages use feminine adjective
        /// forms here, such as "Media" and "Moyenne", so each entry is its own string rather than a
        /// shared word.
        /// </summary>
        public static string Aproape    { get { return S(23); } }
        public static string Medie      { get { return S(24); } }
        public static string Departe    { get { return S(25); } }
        public static string Oprit      { get { return S(26); } }
        public static string Joc        { get { return S(27); } }
        /// <summary>
        /// Index 28 is a full confirmation sentence rather than a short label, for example
        /// "Settings saved." in English.
        /// </summary>
        public static string Salvat     { get { return S(28); } }
        /// <summary>
        /// Ultra is the last entry, index 29, and reads the same in every language listed in T. A
        /// new label must go after it as index 30 in each array. Any array left shorter makes the
        /// property that reads index 30 throw IndexOutOfRangeException for that language only.
        /// </summary>
        public static string Ultra      { get { return S(29); } }

        // order: Titlu, Afisare, Rezolutie, Frecventa, ModAfisare, Luminozitate, Sunet, Muzica, Efecte,
        //        Grafica, Distanta, Umbre, Antialiasing, Tnl, Ime, Cursor, Limba,
        //        Salveaza, Anuleaza, Automat, Fereastra, EcranComplet, FaraMargini,
        //        Aproape, Medie, Departe, Oprit, Joc, Salvat, Ultra
        private static readonly Dictionary<string, string[]> T = new Dictionary<string, string[]>
        {
            { "ro", new[] { "Setări", "Afișare", "Rezoluție", "Frecvență", "Mod afișare", "Luminozitate", "Sunet", "Muzică", "Efecte sonore", "Grafică", "Distanță vizuală", "Umbre", "Antialiasing", "Procesare (TNL)", "Tastatură (IME)", "Cursor software", "Limba jocului", "Salvează", "Anulează", "Automat", "Fereastră", "Ecran complet", "Fără margini", "Aproape", "Medie", "Departe", "Oprit", "Joc", "Setările au fost salvate.", "Ultra" } },
            { "en", new[] { "Settings", "Display", "Resolution", "Refresh rate", "Display mode", "Brightness", "Sound", "Music", "Sound effects", "Graphics", "View distance", "Shadows", "Antialiasing", "Processing (TNL)", "Keyboard (IME)", "Software cursor", "Game language", "Save", "Cancel", "Auto", "Window", "Fullscreen", "Borderless", "Near", "Medium", "Far", "Off", "Game", "Settings saved.", "Ultra" } },
            { "de", new[] { "Einstellungen", "Anzeige", "Auflösung", "Bildwiederholrate", "Anzeigemodus", "Helligkeit", "Ton", "Musik", "Soundeffekte", "Grafik", "Sichtweite", "Schatten", "Kantenglättung", "Verarbeitung (TNL)", "Tastatur (IME)", "Software-Cursor", "Spielsprache", "Speichern", "Abbrechen", "Automatisch", "Fenster", "Vollbild", "Rahmenlos", "Nah", "Mittel", "Weit", "Aus", "Spiel", "Einstellungen gespeichert.", "Ultra" } },
            { "es", new[] { "Ajustes", "Pantalla", "Resolución", "Frecuencia", "Modo de pantalla", "Brillo", "Sonido", "Música", "Efectos de sonido", "Gráficos", "Distancia de visión", "Sombras", "Antialiasing", "Procesamiento (TNL)", "Teclado (IME)", "Cursor por software", "Idioma del juego", "Guardar", "Cancelar", "Automático", "Ventana", "Pantalla completa", "Sin bordes", "Cerca", "Media", "Lejos", "Desactivado", "Juego", "Ajustes guardados.", "Ultra" } },
            { "fr", new[] { "Paramètres", "Affichage", "Résolution", "Fréquence", "Mode d'affichage", "Luminosité", "Son", "Musique", "Effets sonores", "Graphismes", "Distance de vue", "Ombres", "Anticrénelage", "Traitement (TNL)", "Clavier (IME)", "Curseur logiciel", "Langue du jeu", "Enregistrer", "Annuler", "Automatique", "Fenêtré", "Plein écran", "Sans bordure", "Proche", "Moyenne", "Loin", "Désactivé", "Jeu", "Paramètres enregistrés.", "Ultra" } },
            { "hu", new[] { "Beállítások", "Megjelenítés", "Felbontás", "Frissítés", "Megjelenítési mód", "Fényerő", "Hang", "Zene", "Hangeffektek", "Grafika", "Látótávolság", "Árnyékok", "Élsimítás", "Feldolgozás (TNL)", "Billentyűzet (IME)", "Szoftveres kurzor", "A játék nyelve", "Mentés", "Mégse", "Automatikus", "Ablak", "Teljes képernyő", "Keret nélkül", "Közel", "Közepes", "Távol", "Ki", "Játék", "Beállítások mentve.", "Ultra" } },
            { "it", new[] { "Impostazioni", "Schermo", "Risoluzione", "Frequenza", "Modalità schermo", "Luminosità", "Audio", "Musica", "Effetti sonori", "Grafica", "Distanza visiva", "Ombre", "Antialiasing", "Elaborazione (TNL)", "Tastiera (IME)", "Cursore software", "Lingua del gioco", "Salva", "Annulla", "Automatico", "Finestra", "Schermo intero", "Senza bordi", "Vicina", "Media", "Lontana", "Disattivato", "Gioco", "Impostazioni salvate.", "Ultra" } },
            { "pl", new[] { "Ustawienia", "Ekran", "Rozdzielczość", "Częstotliwość", "Tryb wyświetlania", "Jasność", "Dźwięk", "Muzyka", "Efekty dźwiękowe", "Grafika", "Zasięg widzenia", "Cienie", "Antyaliasing", "Przetwarzanie (TNL)", "Klawiatura (IME)", "Kursor programowy", "Język gry", "Zapisz", "Anuluj", "Automatycznie", "Okno", "Pełny ekran", "Bez ramki", "Blisko", "Średnio", "Daleko", "Wył.", "Gra", "Ustawienia zapisane.", "Ultra" } },
            { "pt", new[] { "Definições", "Ecrã", "Resolução", "Frequência", "Modo de ecrã", "Brilho", "Som", "Música", "Efeitos sonoros", "Gráficos", "Distância de visão", "Sombras", "Antialiasing", "Processamento (TNL)", "Teclado (IME)", "Cursor por software", "Idioma do jogo", "Guardar", "Cancelar", "Automático", "Janela", "Ecrã inteiro", "Sem margens", "Perto", "Média", "Longe", "Desligado", "Jogo", "Definições guardadas.", "Ultra" } },
            { "tr", new[] { "Ayarlar", "Ekran", "Çözünürlük", "Yenileme hızı", "Görüntü modu", "Parlaklık", "Ses", "Müzik", "Ses efektleri", "Grafik", "Görüş mesafesi", "Gölgeler", "Kenar yumuşatma", "İşleme (TNL)", "Klavye (IME)", "Yazılım imleci", "Oyun dili", "Kaydet", "İptal", "Otomatik", "Pencere", "Tam ekran", "Kenarlıksız", "Yakın", "Orta", "Uzak", "Kapalı", "Oyun", "Ayarlar kaydedildi.", "Ultra" } },
            { "cz", new[] { "Nastavení", "Zobrazení", "Rozlišení", "Obnovovací frekvence", "Režim zobrazení", "Jas", "Zvuk", "Hudba", "Zvukové efekty", "Grafika", "Dohled", "Stíny", "Vyhlazování", "Zpracování (TNL)", "Klávesnice (IME)", "Softwarový kurzor", "Jazyk hry", "Uložit", "Zrušit", "Automaticky", "Okno", "Celá obrazovka", "Bez okrajů", "Blízko", "Střední", "Daleko", "Vyp.", "Hra", "Nastavení uloženo.", "Ultra" } }
        };
    }
}
