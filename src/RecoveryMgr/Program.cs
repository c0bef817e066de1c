/*
 * Starts the program named by a path and arguments read from the registry, and does nothing when
 * that path names no existing file.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace RecoveryMgr
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            string fileName = RegistryManager.RecoveryManager.FileName;
            string arguments = RegistryManager.RecoveryManager.Arguments;
            // An empty path, such as one left by a malformed or missing registry value, also fails
            // this check.
            if (!File.Exists(fileName))
            {
                return;
            }
            Process.Start(new ProcessStartInfo() { FileName = fileName, Arguments = arguments });
        }
    }
}
