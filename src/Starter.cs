/*
 * Starts an executable in the DLLs subfolder of the program's own directory, using the network
 * (UNC) form of that directory when it can be found. Main reads the base directory and asks
 * GetUniversalName to turn it into a universal name through mpr.dll. If that lookup throws or
 * gives an empty result, Main uses the local path. It then starts the process through the shell
 * with that folder as working directory, and prints the paths and any exception to the console.
 * GetUniversalName calls the API twice: first to learn the buffer size, then to fill a CoTaskMem
 * buffer that it frees in finally.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace CAT_Checker_Starter.CAT_Checker_Starter
{
    static class Starter
    {
        /// <summary>
        /// Level 1 asks for a UNIVERSAL_NAME_INFO structure, whose layout the parsing in
        /// GetUniversalName relies on.
        /// </summary>
        private const int UNIVERSAL_NAME_INFO_LEVEL = 1;
        private const int REMOTE_NAME_INFO_LEVEL = 2;

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.U4)]
        private static extern int WNetGetUniversalName(
            string lpLocalPath,
            [MarshalAs(UnmanagedType.U4)] int dwInfoLevel,
            IntPtr lpBuffer,
            [MarshalAs(UnmanagedType.U4)] ref int lpBufferSize);

        private const int ERROR_MORE_DATA = 234;
        private const int NOERROR = 0;
        
        public static void Main()
        {
            try
            {
                string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            
                Console.WriteLine("BaseDirectory: " + baseDirectory);

                string installPath = "";
                try
                {
                   installPath = GetUniversalName(baseDirectory);
                }
                catch (Exception)
                {

                }
                finally
                {   
                    // Finally also runs after the swallowed exception, so a failed, null or empty
                    // lookup leaves the local base directory.
                    if (String.IsNullOrEmpty(installPath)) 
                    {
                        installPath = baseDirectory;
                    }
                }
            
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.Domain = "CORPDOM00";
                startInfo.LoadUserProfile = true;

                var fileName = Path.Combine(installPath, "DLLs", "CAT_Checker.exe");
                Console.WriteLine("Starting CAT-Checker from: " + fileName);
                startInfo.FileName = fileName;
                startInfo.WorkingDirectory = Path.Combine(installPath, "DLLs");
                Console.WriteLine("WorkDir: " + startInfo.WorkingDirectory);

                startInfo.UseShellExecute  = true;
                Process.Start(startInfo);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        static private string GetUniversalName(string localPath)
        {
            string universalPath = null;
            IntPtr nameInfoPtr = IntPtr.Zero;
            try
            {
                int bufferSize = 0;
                int result = WNetGetUniversalName(localPath, UNIVERSAL_NAME_INFO_LEVEL,
                                                  (IntPtr) IntPtr.Size, ref bufferSize);
                // The size query is expected to fail with ERROR_MORE_DATA; any other code,
                // including success, throws, and Main falls back to the local path.
                if (result != ERROR_MORE_DATA)
                    throw new Win32Exception(result);
                // bufferSize now holds the byte count reported by the first call.
                nameInfoPtr = Marshal.AllocCoTaskMem(bufferSize);
                result = WNetGetUniversalName(localPath, UNIVERSAL_NAME_INFO_LEVEL,
                                              nameInfoPtr, ref bufferSize);
                if (result != NOERROR)
                    throw new Win32Exception(result);
                // The UNIVERSAL_NAME_INFO buffer starts with one pointer to the string, so the
                // text begins IntPtr.Size bytes in; bufferSize counts bytes, so the rest of the
                // buffer is read as chars and cut at the first null below.
                universalPath = Marshal.PtrToStringAuto(new IntPtr(nameInfoPtr.ToInt64() + IntPtr.Size),
                                                        (bufferSize - IntPtr.Size) / Marshal.SystemDefaultCharSize);
                universalPath = universalPath.Substring(0, universalPath.IndexOf('\0'));
            }
            finally
            {
                // FreeCoTaskMem does nothing for IntPtr.Zero, so this is harmless when the first
                // call threw before any allocation.
                Marshal.FreeCoTaskMem(nameInfoPtr);
            }
            return universalPath;
        }
    }
}
