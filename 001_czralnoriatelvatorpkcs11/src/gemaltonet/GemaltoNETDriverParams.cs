/*
 * Finds the directory that holds the vendor's .NET PKCS#11 library and keeps it in the dir field,
 * the one parameter needed to load that driver. The constructor fills dir with the first known
 * location that contains the file named by GetDllName; if there is none, dir stays null for the
 * user to set.
 */
using System;
using cz.ralnoria.telvator.pkcs11.configuration;
using System.IO;
using Microsoft.Win32;
using cz.ralnoria.telvator.utils;

namespace cz.ralnoria.telvator.pkcs11.gemaltonet
{
    internal class GemaltoNETDriverParams
    {
        /// <summary>
        /// The attribute marks dir as a mandatory parameter chosen as a directory.
        /// </summary>
        [DriverParamField("fieldGemP11Dir", Mandatory = true, SelectFile = DriverParamFieldSelectFileType.Directory)]
        public String dir;

        public static string GetDllName()
        {
            if (TelvaTorEnvironment.Platform == TelvaTorPlatform.Windows)
            {
                // IntPtr.Size is 8 only in a 64-bit process, which must load the 64-bit DLL.
                return IntPtr.Size == 8 ? "gtop11dotnet64.dll" : "gtop11dotnet.dll";
            }
            else
                return "libgtop11dotnet.so";
        }

        private Boolean IsModuleInDirectory(String directory)
        {
            if (directory == null)
                return false;
            return File.Exists(Path.Combine(directory, GetDllName()));
        }

        private static string GetWindowsInstallPathFromRegistry()
        {
            // Registry.GetValue returns null when the key or value is absent, and the cast gives
            // null for a non-string value.
            return Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Gemalto\\PKCS11 for .NET V2 smart cards", "InstallDir", null) as string;
        }

        private static string GetDefaultWindowsInstallPath()
        {
            // ProgramFiles(x86) exists only on 64-bit Windows; otherwise ProgramFiles is used.
            String progFilesDir = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            if (progFilesDir == null)
                progFilesDir = Environment.GetEnvironmentVariable("ProgramFiles");
            if (progFilesDir == null)
                return null;
            return Path.Combine(progFilesDir, "Gemalto\\DotNet PKCS11");
        }

        public GemaltoNETDriverParams()
        {
            if (TelvaTorEnvironment.Platform == TelvaTorPlatform.Windows)
            {
                String dir = GetWindowsInstallPathFromRegistry();
                if (dir == null)
                    dir = GetDefaultWindowsInstallPath();
                // A directory is accepted only if the library file really exists there.
                if (IsModuleInDirectory(dir))
                {
                    this.dir = dir;
                    return;
                }
            }
            else
            {
                // Tried in order; the first directory containing the library wins.
                String[] dirs = new String[]
                {
                    "/usr/local/lib/pkcs11", //typical for 32b Linux distributions
                    "/usr/lib/pkcs11" //typical for 64b Linux distributions
                };
                foreach (String dir in dirs)
                    if (IsModuleInDirectory(dir))
                    {
                        this.dir = dir;
                        return;
                    }
            }
        }
    }
}
