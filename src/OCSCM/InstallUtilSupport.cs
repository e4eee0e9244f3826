namespace OCSCM
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Windows.Forms;
    using Microsoft.ManagementConsole;

    /// <summary>
    /// This class is used in the process of SnapIn deployment; during register the snapin.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class InstallUtilSupport : SnapInInstaller
    {
       
        /// <summary>
        /// Kill mmc process before uninstall the snapIn "Because the snapIn should not be used while uninstalling it as there will not be any supporting class"
        /// </summary>
        /// <param name="savedState">An IDictionary that represents a persisted state.</param>
        protected override void OnBeforeUninstall(IDictionary savedState)
        {
            // The base uninstall runs first, then open consoles are closed.
            base.OnBeforeUninstall( savedState );

            // Only processes named mmc are checked, and only those whose window title holds the
            // snap-in's display name are killed.
            Process[] processes = Process.GetProcessesByName("mmc");
            
            foreach (Process proc in processes)
            {
                
                // if the console has our custom title, close it
                if (proc.MainWindowTitle.Contains("OCS Contact Manager"))
                {
                    // Kill ends the console at once without asking, so unsaved console changes are
                    // lost.
                    proc.Kill();
                }
            }
        }
    }
}
