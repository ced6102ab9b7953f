/*
 * Reads a string value from the current user's registry under one of two fixed subkeys, and shows
 * any read error in a message box instead of throwing it.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;

namespace DatabaseBackup
{
    class DNRegistry
    {
        public static string GetRegistryValue(string registryName)
        {
            RegistryKey defaultrk = Registry.CurrentUser;
            RegistryKey RegSubKey;
            object saverk = new object();
            try
            {
                // Only "Terminal" and "shop" are matched; each opens its own subkey and reads the
                // value whose name is the argument itself.
                switch (registryName)
                {
                    case "Terminal":
                        RegSubKey = defaultrk.OpenSubKey("Software\\ObriRa\\Terminal", true);
                        saverk = RegSubKey.GetValue(registryName);
                        break;

                    case "shop":
                        RegSubKey = defaultrk.OpenSubKey("Software\\ObriRa\\Shop", true);
                        saverk = RegSubKey.GetValue(registryName);
                        break;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return Convert.ToString(saverk);
        }
    }
}
