// Stand-in for the game Evvivan2.exe (a plain stand-in, not the game): it appends one line to
// evvivan2.log in its working folder with its arguments and the LANGUAGE of game1.cfg, and exits.
using System;
using System.IO;

namespace Evvivan2
{
    static class Program
    {
        static void Main(string[] args)
        {
            string limba = "";
            if (File.Exists("game1.cfg"))
                foreach (string l in File.ReadAllLines("game1.cfg"))
                {
                    var p = l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (p.Length >= 2 && p[0].Equals("LANGUAGE", StringComparison.OrdinalIgnoreCase)) limba = p[1];
                }
            File.AppendAllText("evvivan2.log", string.Join(" ", args) + "\tLANGUAGE=" + limba + Environment.NewLine);
        }
    }
}
