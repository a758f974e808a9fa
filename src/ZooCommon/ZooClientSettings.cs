using System;
using System.Net;
using Microsoft.Win32;

namespace ZooCommon
{
    /// <summary>
    /// Finds the Zoo server: by the name or address the user typed, or the default one kept in the
    /// current user's settings.
    /// </summary>
    static class ZooClientSettings
    {
        /// <summary>
        /// The DNS host name of a server name or address, or an empty string where it can't be
        /// resolved.
        /// </summary>
        public static string LookupHostName(string server)
        {
            try
            {
                return Dns.GetHostEntry(server).HostName;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The automatically detected Zoo server: the DefaultServer value under the Zoo key, looked
        /// up; an empty string where none is set.
        /// </summary>
        public static string DefaultHostName()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RhinoBuildConstants.RegistryRoot + "\\Zoo"))
            {
                string server = key?.GetValue("DefaultServer") as string;
                if (string.IsNullOrEmpty(server))
                    return string.Empty;
                return LookupHostName(server);
            }
        }
    }
}
