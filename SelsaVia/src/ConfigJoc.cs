/*
 * Holds game1.cfg as ordered key/value rows plus untouched raw lines, so settings can be read,
 * changed and written back in their original order; keys match case-insensitively, and the first
 * match wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
namespace SelsaVia {
internal class ConfigJoc {
    readonly string cale;
    readonly List<string[]> linii = new List<string[]>();
    public ConfigJoc(string folder) {
        cale = Path.Combine(folder, "game1.cfg");
        if (!File.Exists(cale)) return;
        foreach (var l in File.ReadAllLines(cale)) {
            // Splitting at most once keeps inner spaces, e.g. "name  Big Map" gives key "name" and
            // value "Big Map".
            var p = l.Trim().Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
            // Blank or one-word lines get a null key, so lookups skip them and Scrie writes them
            // back unchanged.
            linii.Add(p.Length == 2 ? new[] { p[0], p[1].Trim() } : new[] { null, l });
        }
    }
    string[] Rand(string k) => linii.FirstOrDefault(x => x[0] != null && x[0].Equals(k, StringComparison.OrdinalIgnoreCase));
    public string Get(string k, string d) => Rand(k)?[1] ?? d;
    public int Int(string k, int d) => int.TryParse(Get(k, null), out int v) ? v : d;
    public float Float(string k, float d) => float.TryParse(Get(k, null), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : d;
    public void Set(string k, string v) { var r = Rand(k); if (r != null) r[1] = v; else linii.Add(new[] { k, v }); }
    public void Set(string k, int v) => Set(k, v.ToString(CultureInfo.InvariantCulture));
    public void Scrie() => File.WriteAllLines(cale, linii.Select(x => x[0] == null ? x[1] : x[0] + "\t\t\t" + x[1]));
}
}
