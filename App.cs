using System;
using System.Windows;

namespace APO_CPL
{
    /// <summary>
    /// The start: binds the device library and shows the main window. The one optional argument
    /// is a profile file to apply.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main(string[] args)
        {
            ConfLibary ConfLib = new ConfLibary();
            if (!ConfLib.m_isInit)
            {
                MessageBox.Show("The device library conf\\vista\\osConfLib.dll (conf\\xp\\ on XP) could not be loaded.", "APO_CPL");
                return;
            }
            GlobalClass.ConfLib = ConfLib;
            new App().Run(new MainWindow(args.Length > 0 ? args[0] : null));
        }
    }
}
