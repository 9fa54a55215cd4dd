/*
 * Downloads a tab-separated manifest and an optional news list from an HTTP update server, works
 * out which files in the game folder differ from the manifest, and replaces them with downloads
 * whose SHA-256 is checked. CitesteManifest has to run first, because it fills Versiune and the
 * news rows that Stiri filters by language. Compara then checks each entry against disk, using a
 * local cache of size, modification time and hash so unchanged files are not rehashed. Descarca
 * fetches each returned entry by its hash into a temporary file before moving it into place, and
 * ActualizeazaCache then records the new hash. Every local path goes through CaleLocala, which
 * rejects manifest paths that resolve outside the game folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace SelsaVia
{
    /// <summary>
    /// One manifest row. Sha is lowercased hex SHA-256, Marime is the expected size in bytes, and
    /// Cale is a relative path that may use forward slashes, since CaleLocala converts '/' to the
    /// platform separator.
    /// </summary>
    sealed class IntrareManifest
    {
        public string Sha, Cale, Mod;
        public long Marime;
    }

    sealed class Stire { public string Data, Text; }
    sealed class StarePatch { public double Procent; public string Text = "", Dreapta = "", Detaliu = ""; }
    sealed class PatchException : Exception { public PatchException(string m) : base(m) { } }

    // ----------------------------------------------------------------- patcher
    sealed class Patcher
    {
        public const string AdresaImplicita = "https://203.0.113.10:8095/";
        public const string ExeJoc = "Evvivan2.exe";
        public const string ArgJoc = "--selsavia";

        public readonly string Folder;
        public string Adresa;
        public int Versiune;
        /// <summary>
        /// Picks news rows whose first field matches the current language, then falls back to "en",
        /// then "ro". It returns the first non-empty match, or an empty list when no row matches
        /// any of the three codes.
        /// </summary>
        public List<Stire> Stiri
        {
            get
            {
                string[] ordine = { Texte.Cod, "en", "ro" };
                foreach (string cod in ordine)
                {
                    var nou = toateStirile.Where(x => x[0] == cod)
                                          .Select(x => new Stire { Data = x[1], Text = x[2] }).ToList();
                    if (nou.Count > 0) return nou;
                }
                return new List<Stire>();
            }
        }
        /// <summary>
        /// Each element is a split news line: language code, date, text. It stays empty until
        /// CitesteManifest loads the news successfully.
        /// </summary>
        private List<string[]> toateStirile = new List<string[]>();
        readonly HttpClient http;

        /// <summary>
        /// Starts from the built-in address. A "URL=" line in the patch config file overrides it,
        /// the prefix is matched case-insensitively, and the last such line wins. A missing or
        /// unreadable file silently keeps the default.
        /// </summary>
        public Patcher(string folder)
        {
            Folder = folder;
            Adresa = AdresaImplicita;
            try
            {
                string cfg = Path.Combine(folder, "evvivan_patch.cfg");
                if (File.Exists(cfg))
                    foreach (string l in File.ReadAllLines(cfg))
                        if (l.StartsWith("URL=", StringComparison.OrdinalIgnoreCase) && l.Length > 4)
                            Adresa = l.Substring(4).Trim();
            }
            catch { }
            // Url concatenates without a separator, so a base read as "URL=base/p" becomes
            // "base/p/" and Url("manifest.txt") yields "base/p/manifest.txt".
            if (!Adresa.EndsWith("/")) Adresa += "/";

            // Adds TLS 1.2 to the process-wide protocol flags instead of replacing them, so
            // protocols that were already enabled stay on.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            // The 30-minute timeout covers the whole request, including large file downloads
            // streamed by Descarca.
            http = new HttpClient { Timeout = TimeSpan.FromMinutes(30) };
            http.DefaultRequestHeaders.UserAgent.ParseAdd("Evvivan2Launcher/1.0");
        }

        string Url(string rel) { return Adresa + rel; }

        /// <summary>
        /// Fetches a small text resource and decodes it as UTF-8. A non-success HTTP status throws
        /// HttpRequestException through EnsureSuccessStatusCode.
        /// </summary>
        async Task<string> Text(string rel)
        {
            // The tick count makes each request URL unique, so a cache between client and server
            // cannot return an older copy of the manifest or news.
            var r = await http.GetAsync(Url(rel) + "?t=" + DateTime.UtcNow.Ticks).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
            var b = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            return Encoding.UTF8.GetString(b);
        }

        /// <summary>
        /// Parses the manifest into entries and, as side effects, sets Versiune and reloads the
        /// news rows.
        /// </summary>
        public async Task<List<IntrareManifest>> CitesteManifest()
        {
            string txt = await Text("manifest.txt").ConfigureAwait(false);
            var rez = new List<IntrareManifest>();
            var linii = txt.Replace("\r", "").Split('\n');
            // The first line must carry the expected header marker, otherwise the whole manifest
            // is rejected with PatchException("manifest").
            if (linii.Length == 0 || !linii[0].StartsWith("EVVIVAN2_PATCH")) throw new PatchException("manifest");
            foreach (string l in linii.Skip(1))
            {
                if (l.Length == 0 || l[0] == '#') continue;
                var p = l.Split('\t');
                // A two-field "versiune" line sets Versiune. If the number does not parse,
                // TryParse leaves it at 0.
                if (p.Length == 2 && p[0] == "versiune") { int.TryParse(p[1], out Versiune); continue; }
                if (p.Length < 4) continue;
                // Fields are sha, size, mode and path, in that order. A non-numeric size makes
                // long.Parse throw and aborts the whole read.
                rez.Add(new IntrareManifest { Sha = p[0].ToLowerInvariant(), Marime = long.Parse(p[1]), Mod = p[2], Cale = p[3] });
            }
            // News is optional. Any failure here keeps the previous news rows and still returns
            // the manifest entries.
            try
            {
                string s = await Text("stiri.txt").ConfigureAwait(false);
                toateStirile = s.Replace("\r", "").Split('\n')
                                .Select(x => x.Split('\t')).Where(x => x.Length >= 3).ToList();
            }
            catch { }
            return rez;
        }

        // Cache local: cale relativa -> dimensiune, data modificarii, sha256.
        // Fara el, "Check files" ar fi recalculat sha256 pentru toate fisierele la
        // fiecare pornire; modul normal compara intai dimensiunea si data.
        string CaleCache { get { return Path.Combine(Folder, "config", "evvivan_patch_local.tsv"); } }

        /// <summary>
        /// Loads the cache into a dictionary keyed by relative path, ignoring case. Each value is
        /// the full row: path, length, UTC write ticks, sha. Rows without exactly four fields are
        /// skipped, and any read error yields an empty cache, which only means files get rehashed.
        /// </summary>
        Dictionary<string, string[]> CitesteCache()
        {
            var d = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            try
            {
                if (File.Exists(CaleCache))
                    foreach (string l in File.ReadAllLines(CaleCache, Encoding.UTF8))
                    {
                        var p = l.Split('\t');
                        // A later row for the same path overwrites an earlier one.
                        if (p.Length == 4) d[p[0]] = p;
                    }
            }
            catch { }
            return d;
        }

        /// <summary>
        /// Rewrites the whole cache file, one tab-joined row per value, as UTF-8 without a BOM.
        /// Write failures are ignored.
        /// </summary>
        void ScrieCache(Dictionary<string, string[]> d)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(CaleCache));
                File.WriteAllLines(CaleCache, d.Values.Select(c => string.Join("\t", c)), new UTF8Encoding(false));
            }
            catch { }
        }

        /// <summary>
        /// Produces two lowercase hex digits per byte, matching the lowercased Sha from the
        /// manifest so plain string comparison works.
        /// </summary>
        static string Hex(byte[] h)
        {
            var sb = new StringBuilder(h.Length * 2);
            foreach (byte b in h) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        /// <summary>
        /// Opens with FileShare.ReadWrite so a file that another process holds open for writing can
        /// still be hashed. It uses a 1 MiB buffer.
        /// </summary>
        static string ShaFisier(string p)
        {
            using (var sha = SHA256.Create())
            using (var fs = new FileStream(p, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1 << 20))
                return Hex(sha.ComputeHash(fs));
        }

        /// <summary>
        /// Maps a manifest path to a full local path and throws PatchException("manifest") when the
        /// result leaves the game folder. For example, "../x.dll" resolves above the folder and is
        /// rejected.
        /// </summary>
        public string CaleLocala(string rel)
        {
            string p = Path.Combine(Folder, rel.Replace('/', Path.DirectorySeparatorChar));
            // The appended separator stops a sibling folder from passing the prefix test: with
            // base "C:\Game\", the path "C:\Game2\a" does not match.
            string baza = Path.GetFullPath(string.IsNullOrEmpty(Folder) ? Directory.GetCurrentDirectory() : Folder)
                              .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(p).StartsWith(baza, StringComparison.OrdinalIgnoreCase))
                throw new PatchException("manifest");
            return p;
        }

        /// <summary>
        /// Compara manifestul cu ce avem local. Intoarce fisierele de descarcat.
        /// forteaza=true: recalculeaza sha256 pentru orice fisier cu dimensiunea
        /// buna (mod „Repara" - prinde coruperile care nu schimba dimensiunea).
        /// </summary>
        public List<IntrareManifest> Compara(List<IntrareManifest> manifest, bool forteaza, Action<int, int> progres)
        {
            // For each entry it decides from cached or freshly computed hashes whether the file
            // must be downloaded. A missing file is always returned.
            var cache = CitesteCache();
            var lipsa = new List<IntrareManifest>();
            int k = 0;
            foreach (var e in manifest)
            {
                // Reports a 1-based index and the total before the entry is checked.
                if (progres != null) progres(++k, manifest.Count);
                string p = CaleLocala(e.Cale);
                if (!File.Exists(p)) { lipsa.Add(e); continue; }
                // Mod „U": fisierul se descarca doar cand lipseste, nu il verificam.
                if (e.Mod == "U") continue;

                var fi = new FileInfo(p);
                string mtime = fi.LastWriteTimeUtc.Ticks.ToString();

                string s;
                string[] c;
                // A cache hit requires the on-disk length and write time to equal the cached ones,
                // not the manifest size. In repair mode (forteaza) the cache is bypassed.
                if (!forteaza && cache.TryGetValue(e.Cale, out c)
                    && c[1] == fi.Length.ToString() && c[2] == mtime)
                    s = c[3];
                else if (fi.Length != e.Marime)
                    s = "";
                else
                {
                    // Only real hashing refreshes the cache. A size mismatch sets s to "", which
                    // differs from any non-empty Sha without reading the file.
                    s = ShaFisier(p);
                    cache[e.Cale] = new[] { e.Cale, fi.Length.ToString(), mtime, s };
                }
                // Any hash difference queues the entry, including a stale cached hash.
                if (s != e.Sha) lipsa.Add(e);
            }
            // Saved once after the loop, so hashes computed here are reused on the next start.
            ScrieCache(cache);
            return lipsa;
        }

        /// <summary>Cand instalam / reparam un fisier, ii notam sha in cache.</summary>
        public void ActualizeazaCache(IntrareManifest e)
        {
            // Stores the manifest hash without rereading the file, on the assumption that Descarca
            // already verified it. The file must exist, because FileInfo.Length throws
            // FileNotFoundException otherwise.
            var cache = CitesteCache();
            var fi = new FileInfo(CaleLocala(e.Cale));
            cache[e.Cale] = new[] { e.Cale, fi.Length.ToString(), fi.LastWriteTimeUtc.Ticks.ToString(), e.Sha };
            ScrieCache(cache);
        }

        /// <summary>
        /// Descarca prin o/(primele 2 caractere din sha)/(sha), verifica sha256
        /// si apoi muta fisierul peste cel local.
        /// </summary>
        public async Task Descarca(IntrareManifest e, string destinatie, Action<long> octeti)
        {
            // The download goes to a sibling temporary file, so the existing local file stays
            // untouched until the hash has been checked.
            string tmp = destinatie + ".evvivan_part";
            Directory.CreateDirectory(Path.GetDirectoryName(destinatie));
            // Objects are addressed by hash: "o/" plus the first two hex characters plus the full
            // sha. ResponseHeadersRead lets the body stream instead of being buffered in memory.
            using (var r = await http.GetAsync(Url("o/" + e.Sha.Substring(0, 2) + "/" + e.Sha), HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
            {
                r.EnsureSuccessStatusCode();
                using (var src = await r.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (var sha = SHA256.Create())
                {
                    using (var dst = new FileStream(tmp, FileMode.Create, FileAccess.Write, FileShare.None, 1 << 20))
                    {
                        var buf = new byte[1 << 16];
                        long tot = 0;
                        int n;
                        while ((n = await src.ReadAsync(buf, 0, buf.Length).ConfigureAwait(false)) > 0)
                        {
                            await dst.WriteAsync(buf, 0, n).ConfigureAwait(false);
                            // The hash is updated from the same buffer that is written, so the
                            // file is hashed in a single pass. The callback receives the
                            // cumulative byte count, not the chunk size.
                            sha.TransformBlock(buf, 0, n, null, 0);
                            tot += n;
                            if (octeti != null) octeti(tot);
                        }
                    }
                    // Finalizes the hash after the temporary file stream has been disposed, so a
                    // mismatch can delete that file right away.
                    sha.TransformFinalBlock(new byte[0], 0, 0);
                    string h = Hex(sha.Hash);
                    // A mismatch removes the partial file and raises the localized "damaged file"
                    // message that names the relative path.
                    if (h != e.Sha)
                    {
                        try { File.Delete(tmp); } catch { }
                        throw new PatchException(string.Format(Texte.EroareHash, e.Cale));
                    }
                }
            }
            // Inlocuim fisierul local cu cel descarcat.
            try
            {
                // Delete then Move, because File.Move fails when the target exists. Any failure,
                // such as the game holding the file open, becomes the localized write error.
                if (File.Exists(destinatie)) File.Delete(destinatie);
                File.Move(tmp, destinatie);
            }
            catch (Exception)
            {
                try { File.Delete(tmp); } catch { }
                throw new PatchException(string.Format(Texte.EroareScriere, e.Cale));
            }
        }

        public void PornesteJocul()
        {
            // Starts the game executable from the game folder with the launcher argument.
            // UseShellExecute is false, so the process is created directly instead of through the
            // shell.
            var psi = new ProcessStartInfo(Path.Combine(Folder, ExeJoc), ArgJoc)
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
            };
            Process.Start(psi);
        }
    }
}
