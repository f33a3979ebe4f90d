/*
 * Runs the uninstall cleanup: it deletes the installer executable from the folder recorded in the
 * registry, removes the Visual Groups .url shortcuts from two Start Menu program folders and from
 * the desktop, and finally deletes the 32-bit registry key unless an Update value is set. Each
 * step sits in its own try block, so a failure in one step does not stop the later ones. All
 * logging goes through VGlogging under the module name "installer".
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace VG_DeinstallComponents
{
    class Program
    {
        static void Main(string[] args)
        {
            int posdeb = 100;
            string installationpath = get_registry_installationpath();
            try
            {
                installationpath = get_registry_installationpath();
                // Adds the missing separator before the file name. If the registry read failed,
                // the path is empty, so the result becomes
                // "\VelvodexPLUSVisualGroupsinstaller.exe", which points at the root of the
                // current drive.
                if (installationpath.EndsWith("\\") == false)
                    installationpath += "\\";
                installationpath += "VelvodexPLUSVisualGroupsinstaller.exe";
                log_to_file(string.Format("Trying to delete {0}", installationpath), 4);
                File.Delete(installationpath);
            }
            catch (Exception ex)
            {
                // The {2} placeholder is the path. posdeb is still 100 here, which marks this step
                // in the log.
                log_to_file(string.Format("Error unlinking {2} pos {0} error {1}.", posdeb, ex.Message, installationpath));
            }
            //verwijder url link ALGEMENE START PROGRAMMAS
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
            try
            {
                string startfolee = folder + @"\SwyxWare\VelvodexVisualGroups.url";
                log_to_file(string.Format("Trying to delete {0} ", startfolee), 4);
                if (File.Exists(startfolee) == true)
                    File.Delete(startfolee);
            }
            catch (Exception)
            {
            }
            try
            {

                string startfolee = folder + @"\NetPhone\VelvodexVisualGroups.url";
                log_to_file(string.Format("Trying to delete {0} ", startfolee), 4);
                if (File.Exists(startfolee) == true)
                    File.Delete(startfolee);
            }
            catch (Exception)
            {
            }
            //now we will also remove the link on the desktop
            try
            {
                string desktopfolder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                string desktopfolee = desktopfolder + @"\SwyxVisualGroups.url";
                log_to_file(string.Format("Trying to delete {0}, desktop map = {1} ", desktopfolee, desktopfolder), 4);
                if (File.Exists(desktopfolee) == true)
                    File.Delete(desktopfolee);
            }
            catch (Exception)
            {
            }

            //now delete the 32 bits registry

            try
            {
                log_to_file("Trying to delete 32 bits registry.", 4);
                posdeb = 1;
                // Registry32 selects the 32-bit view, which on 64-bit Windows is the WOW6432Node
                // branch.
                RegistryKey rk32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                RegistryKey vg32 = rk32.OpenSubKey(@"SOFTWARE\Velvodex\VisualGroups");
                // The fallback "NOUPDATE" applies when the key exists but has no Update value.
                // When the key is missing, update32 stays null and nothing is deleted. A
                // non-string Update value makes the cast throw, and the error is logged with pos
                // 1.
                string update32 = vg32 == null ? null : (string)vg32.GetValue("Update", "NOUPDATE");
                if (vg32 != null)
                    vg32.Close();
                // The tree is deleted only when Update is absent or literally "NOUPDATE".
                if (update32 == "NOUPDATE")
                {
                    rk32.DeleteSubKeyTree(@"SOFTWARE\Velvodex\VisualGroups");
                }
                // posdeb 1 in the log means the error came while opening, reading or deleting; 6
                // means it came while closing.
                posdeb = 6;
                rk32.Close();
                posdeb = 7;
            }
            catch (Exception ex)
            {

                log_to_file(string.Format("Error in delete 32 bits registry pos {0} error {1}.", posdeb, ex.Message));
            }
        }

        /// <summary>
        /// Without a level, messages go out at level 1 with pos 200000. VGlogging writes them only
        /// if that level does not exceed the configured trace level.
        /// </summary>
        static void log_to_file(string message)
        {
            VGlogging.global_log_to_file("installer", message, 200000, 1);

        }
        static void log_to_file(string message, int loglevel)
        {
            VGlogging.global_log_to_file("installer", message, 200001, loglevel);
        }
        /// <summary>
        /// Returns an empty string on any failure. posdb records the last step reached: a missing
        /// key gives null from OpenSubKey, so GetValue throws and the log shows pos 3.
        /// </summary>
        static string get_registry_installationpath()
        {
            long posdb = 0;
            string retstring = string.Empty;
            try
            {
                posdb = 1;
                RegistryKey regHKLM = Registry.LocalMachine;
                posdb = 2;
                RegistryKey regExplorerSetting = regHKLM.OpenSubKey(@"SOFTWARE\Velvodex\VisualGroups", RegistryKeyPermissionCheck.ReadSubTree);
                posdb = 3;
                Object regobj = regExplorerSetting.GetValue("installationpath", string.Empty);
                posdb = 4;
                retstring = regobj.ToString();
                posdb = 5;
                regExplorerSetting.Close();
                posdb = 6;
                regHKLM.Close();
                posdb = 7;
            }
            catch (Exception ex)
            {
                log_to_file(string.Format("Error in getting registryvalue installationpath pos {0} error {1}", posdb, ex.Message));
            }
            return retstring;
        }
    }
}
