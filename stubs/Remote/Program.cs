// Stand-in for the outside remote-support program (Remote\TVQS_German.exe, Remote\TVQS_French.exe
// beside the program, started by the Help menu's remote support): it only says that it stands in for it.

using System.Windows.Forms;

namespace Remote
{
    internal static class Program
    {
        private static void Main()
        {
            MessageBox.Show("This program stands in for the remote-support program: no remote session is opened.", "TVQS");
        }
    }
}
