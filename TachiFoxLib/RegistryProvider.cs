using System;
using Microsoft.Win32;
using NLog;

namespace TachiFoxLib
{
    /// <summary>
    /// Reads and writes the program's string values under HKEY_LOCAL_MACHINE
    /// (SOFTWARE\Solmenia\TachiFox\Pro). Writing there needs administrator rights.
    /// </summary>
    public static class RegistryProvider
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The value of the entry, or null when the key or the entry is missing or cannot be read.
        /// </summary>
        public static string GetValueFromHKLMSubKeyEntry(string subKey, string name)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subKey, false))
                {
                    if (key == null)
                    {
                        return null;
                    }

                    object value = key.GetValue(name);
                    return value == null ? null : value.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Registry value {0}\\{1} could not be read.", subKey, name);
                return null;
            }
        }

        /// <summary>
        /// True when the entry exists and holds a non-empty value.
        /// </summary>
        public static bool HasHKLMSubKeyEntryValue(string subKey, string name)
        {
            return !string.IsNullOrEmpty(GetValueFromHKLMSubKeyEntry(subKey, name));
        }

        /// <summary>
        /// Writes a string entry, creating the key if needed. False when it cannot be written.
        /// </summary>
        public static bool SetHKLMSubKeyEntryValue(string subKey, string name, string value)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(subKey))
                {
                    if (key == null)
                    {
                        return false;
                    }

                    key.SetValue(name, value ?? string.Empty, RegistryValueKind.String);
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Registry value {0}\\{1} could not be written.", subKey, name);
                return false;
            }
        }
    }
}
