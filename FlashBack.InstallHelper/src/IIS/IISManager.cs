/*
 * Creates and removes IIS virtual directories under web site 1 through the ADSI metabase provider.
 * Each method builds the binding path from the server name and the root sub-path, then refreshes
 * the cache. It looks up the child by name, using the root's schema class, and closes every opened
 * entry in finally. The server name is set to localhost once, in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;

namespace FlashBack.InstallHelper.IIS
{
	public class IISManager
	{

        private const string mRootSubPath = "/W3SVC/1/Root";
        private static string mServer;

        static IISManager()
        {
            mServer = "localhost"; 
        }

        private static string Server
        {
            get { return mServer; }
            set { mServer = value; }
        }

        public static void CreateVirtualDirectory(string i_Name, string i_PhPath)
        {
            DirectoryEntry root = new DirectoryEntry("IIS://" + mServer + mRootSubPath);
            DirectoryEntry newVDir = null;

            try
            {
                // refresh the directory cache; necessary because metabase is updated at runtime
                root.RefreshCache();

                // find the virtual directory, or create it if it does not exist
                try
                {
                    // Find throws when no child with this name exists, so an existing directory is
                    // reused and only its Path is overwritten.
                    newVDir = root.Children.Find(i_Name, root.SchemaClassName);
                }
                catch
                {
                    // Adds the missing child with the same schema class as the root.
                    newVDir = root.Children.Add(i_Name, root.SchemaClassName);
                }

                // set its properties
                newVDir.Properties["Path"].Value = i_PhPath;

                // commit changes
                newVDir.CommitChanges();
                root.CommitChanges();

                // check if its a virtual dir
                if (newVDir.SchemaClassName == "IIsWebVirtualDir")
                {
                    //Create it as an asp.net application
                    newVDir.Invoke("AppCreate", true);
                }

                // The second commit stores the application created by AppCreate.
                newVDir.CommitChanges();
                root.CommitChanges();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // newVDir stays null when both Find and Add fail, so only root is closed.
                if (newVDir != null)
                    newVDir.Close();
                root.Close();
            }
        }


        public static void DeleteVirtualDirectory(string i_name)
        {
            DirectoryEntry root = new DirectoryEntry("IIS://" + mServer + mRootSubPath);
            DirectoryEntry oldVDir = null;

            try
            {
                // refresh the directory cache; necessary because metabase is updated at runtime
                root.RefreshCache();

                // Throws when the name is not found; the exception reaches the caller.
                oldVDir = root.Children.Find(i_name, root.SchemaClassName);

                // Children of any other schema class are left untouched.
                if (oldVDir.SchemaClassName == "IIsWebVirtualDir")
                {
                    root.Children.Remove(oldVDir);
                    root.CommitChanges();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (oldVDir != null)
                    oldVDir.Close();
                root.Close();
            }
        }
	}
}
