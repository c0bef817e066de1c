/*
 * Reads a command line from the registry value Home, taking it from the older subkey when the
 * current one gives an empty string, and splits it into an executable path and an argument string.
 * Each of the two public properties runs the whole read and split on its own, so each access
 * queries the registry again. A missing key or value ends up as an empty string, not null.
 */
using System;
using Microsoft.Win32;

namespace RecoveryMgr
{
    class RegistryManager
    {
        public class RecoveryManager
        {
            const string RegSubKey_x86 = @"SOFTWARE\IXVEVO\HPRecoveryManager";
            const string RegSubKey_x64 = @"SOFTWARE\Wow6432Node\IXVEVO\HPRecoveryManager";
            const string RegOldSubKey_x86 = @"SOFTWARE\MellaDor\HPRecoveryManager";
            const string RegOldSubKey_x64 = @"SOFTWARE\Wow6432Node\MellaDor\HPRecoveryManager";
            const string RegKey = @"Home";

            static string oldValueString
            {
                get
                {
                    string valueString = string.Empty;
                    string regSubKey = "";

                    // Chooses the subkey by process bitness: a 64-bit process names the
                    // Wow6432Node path directly, while a 32-bit process on 64-bit Windows is
                    // redirected there by the system.
                    if (IntPtr.Size == 4)
                    {
                        regSubKey = RegOldSubKey_x86;
                    }
                    else if (IntPtr.Size == 8)
                    {
                        regSubKey = RegOldSubKey_x64;
                    }
                    // Opened read-only; a missing key gives null, so the empty result stands.
                    using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(regSubKey, false))
                    {
                        if (registryKey != null)
                        {
                            // ToString turns a value of any type into text.
                            object value = registryKey.GetValue(RegKey);

                            if (value != null)
                            {
                                valueString = value.ToString();
                            }
                        }
                    }

                    return valueString;
                }
            }


            /// <summary>
            /// Same lookup as oldValueString but against the current subkeys, which Split tries
            /// first.
            /// </summary>
            static string valueString
            {
                get
                {
                    string valueString = string.Empty;
                    string regSubKey = "";

                    if (IntPtr.Size == 4)
                    {
                        regSubKey = RegSubKey_x86;
                    }
                    else if (IntPtr.Size == 8)
                    {
                        regSubKey = RegSubKey_x64;
                    }
                    using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(regSubKey, false))
                    {
                        if (registryKey != null)
                        {
                            object value = registryKey.GetValue(RegKey);

                            if (value != null)
                            {
                                valueString = value.ToString();
                            }
                        }
                    }

                    return valueString;
                }
            }

            static void Split(out string fileName, out string arguments)
            {
                fileName    = "";
                arguments   = "";

                string valueString = RegistryManager.RecoveryManager.valueString;
                // Only an exactly empty string triggers the fallback; a value of only whitespace
                // is kept and trims to empty below.
                if (valueString == string.Empty)
                {
                    valueString = RegistryManager.RecoveryManager.oldValueString;
                }

                valueString = valueString.Trim();

                if (valueString.StartsWith("\""))
                {
                    //quote only search
                    int closingQuoteIndex = valueString.IndexOf("\"", 1);
                    // An unmatched opening quote gives an empty path and empty arguments, so Main
                    // starts nothing.
                    if (closingQuoteIndex == -1)
                    {
                        fileName = "";
                        arguments = "";
                        return;
                    }
                    // Example: for "C:\a b\r.exe" /x the closing quote is at index 13, giving path
                    // C:\a b\r.exe and, after trimming, arguments /x.
                    fileName = valueString.Substring(0, closingQuoteIndex + 1);
                    fileName = fileName.Trim('\"');
                    // When the closing quote ends the string, arguments stay empty.
                    if (valueString.Length > closingQuoteIndex + 1)
                    {
                        arguments = valueString.Substring(closingQuoteIndex + 1);
                        arguments = arguments.Trim();
                    }

                }
                else
                {
                    //just spaces
                    int firstSpaceIndex = valueString.IndexOf(@" ");
                    // With no space, the whole string is the path and there are no arguments.
                    if (firstSpaceIndex == -1)
                    {
                        fileName = valueString;
                        arguments = "";
                        return;
                    }
                    // Example: in C:\r.exe /x the first space is at index 8, giving path C:\r.exe
                    // and arguments /x.
                    fileName = valueString.Substring(0, firstSpaceIndex);

                    if (valueString.Length > firstSpaceIndex + 1)
                    {
                        arguments = valueString.Substring(firstSpaceIndex + 1);
                        // Trimming drops any extra spaces between the path and the arguments.
                        arguments = arguments.Trim();
                    }

                }
            }

            /// <summary>
            /// Main reads this property before Arguments, so the registry is read twice, and the
            /// two values can disagree if the registry value changes between the two reads.
            /// </summary>
            public static string FileName
            {
                get { string fileName, arguments; Split(out fileName, out arguments); return fileName; }
            }

            public static string Arguments
            {
                get { string fileName, arguments; Split(out fileName, out arguments); return arguments; }
            }
        }
    }
}
