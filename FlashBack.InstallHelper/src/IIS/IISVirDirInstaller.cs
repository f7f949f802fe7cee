using System;
using System.Collections.Generic;

namespace FlashBack.InstallHelper.IIS
{
    using System;
    using System.Collections;
    using System.Configuration.Install;
    using System.ComponentModel;
    using System.IO;
    using System.Security;
    using System.DirectoryServices;




    [RunInstaller(true)]
    public class IISVirDirInstaller : Installer
    {
        // It is good to initialize these class fields to null.
        private System.ComponentModel.Container components = null;

        public IISVirDirInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Overrides the base implementation. Is called when you run InstallUtil.exe /i
        /// or installer.install
        /// </summary>
        public override void Install(IDictionary mySavedState)
        {

            // The base call runs first so nested installers record their state before these keys
            // are added.
            base.Install(mySavedState);

            // Store the parameters (ASPNET dir) in the saveState.
            // We need the InstallPath in commit. Also the context object is not available in Uninstall
            mySavedState.Add("InstallPath", Context.Parameters["InstallPath"]);
            // Install, Commit and Uninstall all share the same saved-state dictionary, so these
            // keys must match the names read there.
            mySavedState.Add("VirDirName", Context.Parameters["VirDirName"]);
            // subDir might be empty
            string SubDir = Context.Parameters["SubDir"];
            if (SubDir == null)
            {
                // Storing "" instead of null keeps Commit's null check from skipping the whole
                // creation when no subfolder is given.
                SubDir = "";
            }
            mySavedState.Add("SubDir", SubDir);
        }

        /// <summary>
        /// Overrides the base implementation. Is called when you run InstallUtil.exe /i
        /// or installer.commit
        /// </summary>
        public override void Commit(IDictionary mySavedState)
        {

            base.Commit(mySavedState);
            try
            {
                string instPath = (string)mySavedState["InstallPath"];
                string virDirName = (string)mySavedState["VirDirName"];
                string subDir = (string)mySavedState["SubDir"];
                if ((instPath != null) && (virDirName != null) && (subDir != null))
                {
                    // With an empty subDir the result is just instPath, e.g. "C:\App" + "" gives
                    // "C:\App".
                    string path = Path.Combine(instPath, subDir);
                    FlashBack.InstallHelper.IIS.IISManager.CreateVirtualDirectory(virDirName, path);
                }
            }
            catch (System.Exception ex)
            {
                // Failures are only logged, so commit still completes without the virtual
                // directory.
                Context.LogMessage("Unable to create virtual directory. Reason:" + ex.Message);
            }
        }

        /// <summary>
        /// Overrides the base implementation. Is called when you run InstallUtil.exe /u or
        /// installer.uninstall
        /// </summary>
        public override void Uninstall(IDictionary mySavedState)
        {

            base.Uninstall(mySavedState);
            string vDirName = "";

            try
            {
                // The name comes from the saved state because Context parameters from install are
                // not passed to uninstall.
                vDirName = (string)mySavedState["VirDirName"];
                FlashBack.InstallHelper.IIS.IISManager.DeleteVirtualDirectory(vDirName);
            }
            catch (Exception ex)
            {
                // Failures are only logged, so uninstall completes even when the directory is
                // already gone.
                Context.LogMessage("Unable to delete virtual directory: " + vDirName + " Reason:" + ex.Message);
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
