/*
 * Adds or removes one string in a multi-string value under HKEY_LOCAL_MACHINE and reports the
 * outcome as the process exit code. Main reads four arguments in order: action, string, subkey
 * path and value name. The value's array is copied into a list, edited, and written back through
 * the same writable key handle.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace RegistryUpdater
{
    class Program
    {
        /// <summary>
        /// The numeric values are the exit codes Main returns.
        /// </summary>
        private enum RetValueType
        {
            SUCCESS = 0,
            ERROR_PARAMETER_NUMBERS = 1,
            ERROR_PARAMETER_ACTION = 2,
            ERROR_MISSING_VALUE_TO_UNINSTALL = 3,
            ERROR_REGISTRY_EXCEPTION = 4,
        };

        static int Main(string[] args)
        {
            var retValue = (int)RetValueType.SUCCESS;
            if (args.Length != 4)
            {
                retValue = (int)RetValueType.ERROR_PARAMETER_NUMBERS;
            }
            else
            {
                string regValue = args[1];
                string regKeyName = args[2];
                string regValueName = args[3];
                try
                {
                    // The key is opened for write so SetValue can succeed; a missing subkey gives
                    // null and exit code 4.
                    using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(regKeyName, true))
                    if (regKey != null)
                    {
                        // If the value is absent or is not a string array, the cast or the list
                        // constructor throws, which ends in exit code 4.
                        string[] stringValue = (string[])regKey.GetValue(regValueName);
                        List<string> tempStringList = new List<string>(stringValue);
                        if (args[0] == "-i")
                        {
                            // Skipping existing entries keeps a repeated install from adding the
                            // same string twice.
                            if (!(tempStringList.Exists(x => (x == regValue))))
                            {
                                tempStringList.Add(regValue);
                            }
                        }
                        else if (args[0] == "-u")
                        {
                            if (tempStringList.Exists(x => (x == regValue)))
                            {
                                // Remove drops only the first matching entry.
                                tempStringList.Remove(regValue);
                            }
                            else
                            {
                                retValue = (int)RetValueType.ERROR_MISSING_VALUE_TO_UNINSTALL;
                            }
                        }
                        else
                        {
                            retValue = (int)RetValueType.ERROR_PARAMETER_ACTION;
                        }
                        // This runs for every action, so an unknown action or a missing string
                        // still writes the value back unchanged.
                        stringValue = tempStringList.ToArray();
                        regKey.SetValue(regValueName, stringValue);
                    }
                    else
                    {
                        retValue = (int)RetValueType.ERROR_REGISTRY_EXCEPTION;
                    }
                }
                catch (Exception)
                {
                    // Any exception from opening, reading or writing the key maps to code 4.
                    retValue = (int)RetValueType.ERROR_REGISTRY_EXCEPTION;
                }
            }
            return retValue;
        }
    }
}
