/*
 * Registers an event log named FlashBack, with a source of the same name, when the assembly is
 * installed through the installer framework.
 */
namespace FlashBack.InstallHelper.Log
{
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.Diagnostics;

    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private System.Diagnostics.EventLogInstaller eventLogInstaller1;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.eventLogInstaller1 = new System.Diagnostics.EventLogInstaller();
            // 
            // eventLogInstaller1
            // 
            this.eventLogInstaller1.Log = "FlashBack";
            this.eventLogInstaller1.Source = "FlashBack";
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.eventLogInstaller1});

        }


    }
}
