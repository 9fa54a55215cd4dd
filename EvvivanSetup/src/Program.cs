/*
 * Entry point of the setup: it picks the UI texts, then either asks to uninstall the folder given
 * after --dezinstalare or opens the install window.
 */
using System;
using System.Windows.Forms;

namespace EvvivanSetup
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Texte.Alege();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Dezinstalare: --dezinstalare <folderul jocului>
            int di = Array.FindIndex(args, a => a.Equals("--dezinstalare", StringComparison.OrdinalIgnoreCase));
            // The flag is matched case-insensitively anywhere in args. Without a following folder
            // argument it is ignored and the install window opens.
            if (di >= 0 && di + 1 < args.Length)
            {
                FereastraInstalare.Dezinstaleaza(args[di + 1]);
                return;
            }
            Application.Run(new FereastraInstalare());
        }
    }
}
