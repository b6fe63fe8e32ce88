using System;
using System.Windows.Forms;

namespace Start
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            // Returns once FrmMain closes, which StartFramework does after launching the next
            // program.
            Application.Run(new FrmMain());
        }
    }
}
