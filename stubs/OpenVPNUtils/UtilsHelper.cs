// Stand-in for the OpenVPN management library (not served by NuGet here): finds an installed
// OpenVPN and its config folder.
using System;
using System.IO;

namespace OpenVPNUtils
{
    public static class UtilsHelper
    {
        /// <summary>
        /// Full path of the openvpn executable: the usual install folder on Windows, else the
        /// first one on PATH. Null when none is found.
        /// </summary>
        public static string LocateOpenVPN()
        {
            string exe = OperatingSystem.IsWindows() ? "openvpn.exe" : "openvpn";
            string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            if (programFiles.Length > 0 && File.Exists(Path.Combine(programFiles, "OpenVPN", "bin", exe)))
                return Path.Combine(programFiles, "OpenVPN", "bin", exe);
            foreach (string dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
            {
                if (dir.Length > 0 && File.Exists(Path.Combine(dir, exe)))
                    return Path.Combine(dir, exe);
            }
            return null;
        }

        /// <summary>
        /// The "config" folder of the installation that holds bin/openvpn; null when it is missing.
        /// </summary>
        public static string LocateOpenVPNConfigDir(string openVPNExe)
        {
            string root = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetFullPath(openVPNExe)));
            string config = root == null ? null : Path.Combine(root, "config");
            return config != null && Directory.Exists(config) ? config : null;
        }
    }
}
