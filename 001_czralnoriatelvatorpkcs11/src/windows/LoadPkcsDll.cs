/*
 * Loads and unloads a Windows DLL through kernel32 and resolves exported function addresses;
 * LoadLib returns the module handle that GetProcPtr and FreeLib then take, and file names use the
 * "dll" extension with no prefix.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace cz.ralnoria.telvator.pkcs11.windows
{
  //*
  //* Library load operations for windows dll files.
  //*
  class LoadPkcsDll : ILoadPkcsLibrary
  {    
    [DllImport("kernel32", SetLastError = true)]
    private static extern IntPtr LoadLibrary(string lpFileName);
    [DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
    private static extern IntPtr GetProcAddress(IntPtr hModule, string procName);
    [DllImport("kernel32", SetLastError = true)]
    private static extern bool FreeLibrary(System.IntPtr hModule);
        
    public IntPtr LoadLib(string path)
    {
      IntPtr ret = LoadLibrary(path);
      // A zero handle means the load failed; Win32Exception without arguments picks up the last
      // Win32 error, which SetLastError = true preserves.
      if (ret != IntPtr.Zero){ return ret; }
      else { throw new Win32Exception(); }
    }

    public IntPtr GetProcPtr(IntPtr hModule, string procName)
    {
      return GetProcAddress (hModule, procName);
    }

    public void FreeLib(IntPtr hModule)
    {
      FreeLibrary(hModule);
    }

    public string FileExtension { get { return "dll"; }}
    public string LibFileNamePrefix { get { return ""; }}
  }
}
