/*
 * Static helpers used across the application: debug output, reading INI entries, picking unused
 * file names, reading values under HKEY_LOCAL_MACHINE, parsing numbers leniently with 0 on
 * failure, splitting null-terminated character buffers and command lines, and checking whether a
 * TextBlock's text is wider than its rendered width. The methods share no state and can be called
 * in any order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Meltazo
{
    public static class Util
    {
        #region Debug

        public static void PrintDebug(string AMessage, string ATag = null)
        {
            // Debug.WriteLine is conditional on DEBUG, so release builds print nothing; the tag is
            // written as the category before the message.
            Debug.WriteLine(AMessage, ATag);
        }

        #endregion

        #region Files

        public static string GetAppExeNameWithoutExt()
        {
            // Taken from the entry assembly's path; for example, a program run as Tool.exe gives
            // Tool.
            return Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
        }

        // Reads one entry of an INI file, as GetPrivateProfileString does: sections and keys are not case sensitive,
        // a missing file, section or key gives the default.
        public static string GetIniFileString(string AFileName, string ASection, string AKey, string ADefault)
        {
            if (!File.Exists(AFileName)) return ADefault;

            bool bInSection = false;
            foreach (string sLine in File.ReadAllLines(AFileName))
            {
                string sText = sLine.Trim();
                // Any line starting with '[' ends the previous section, so keys match only inside
                // the requested section. A section name that appears again later is searched
                // again.
                if (sText.StartsWith("["))
                    bInSection = String.Equals(sText.Trim('[', ']').Trim(), ASection, StringComparison.OrdinalIgnoreCase);
                else if (bInSection)
                {
                    int iPos = sText.IndexOf('=');
                    // iPos > 0 skips lines with no '=' or with an empty key. The value is
                    // everything after the first '=', trimmed, so a line of ' Mode = a=b ' gives
                    // 'a=b'.
                    if (iPos > 0 && String.Equals(sText.Substring(0, iPos).Trim(), AKey, StringComparison.OrdinalIgnoreCase))
                        return sText.Substring(iPos + 1).Trim();
                }
            }
            return ADefault;
        }

        public static string GetSaveGuidFullName(string AFolder, string AExtension)
        {
            string sFullName;
            do
            {
                // Format N gives 32 hex digits without hyphens. The loop retries while a file of
                // that name exists but does not create the file.
                sFullName = Path.Combine(AFolder, Guid.NewGuid().ToString("N") + AExtension);
            }
            while (File.Exists(sFullName));
            return sFullName;
        }

        #endregion

        #region Registry

        internal static object GetRegistryValue(RegistryKey ARoot, string AKeyPath, string AName, object ADefault)
        {
            using (RegistryKey key = ARoot.OpenSubKey(AKeyPath))
            {
                // A missing key and a missing value both give ADefault; the key is opened
                // read-only and disposed after the read.
                return (key == null) ? ADefault : key.GetValue(AName, ADefault);
            }
        }

        public static string GetHKLMRegistryKey(string AKeyPath, string AName)
        {
            // Convert.ToString turns a missing value (null) into an empty string.
            return Convert.ToString(GetRegistryValue(Registry.LocalMachine, AKeyPath, AName, null));
        }

        // The version the installer registered for the application
        public static string GetSoftwareInstalledVersion(string AAppID)
        {
            return GetHKLMRegistryKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + AAppID, "DisplayVersion");
        }

        #endregion

        #region Conversions

        public static float ConvertStringToFloat(string AValue)
        {
            float fValue;
            // Invariant culture, so '1.5' parses the same under any user locale; null or
            // unparsable text gives 0.
            return float.TryParse(AValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue) ? fValue : 0;
        }

        public static int ConvertStringToInt(string AValue)
        {
            int iValue;
            // Integers only: '1.5' or a value beyond the int range gives 0.
            return int.TryParse(AValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue) ? iValue : 0;
        }

        // Text of a fixed-size wide-character buffer, up to its terminating null
        public static string ConvertToUnicodeString(char[] AChars)
        {
            return new string(AChars).Split('\0')[0];
        }

        public static string ConvertToFileSizeString(long ASize)
        {
            string[] units = { "B", "KB", "MB", "GB" };
            double dSize = ASize;
            int i = 0;
            // Divides by 1024 until the size is below 1024 or the unit is GB. For example, 1536
            // gives '1.5 KB', 1023 stays '1023 B', and larger sizes stay in GB.
            while (dSize >= 1024 && i < units.Length - 1)
            {
                dSize /= 1024;
                i++;
            }
            return String.Format("{0:0.#} {1}", dSize, units[i]);
        }

        public static string GetShortDateTimeString(DateTime ADateTime)
        {
            return ADateTime.ToShortDateString() + " " + ADateTime.ToShortTimeString();
        }

        // Splits a null-separated list ending with an empty string ("a\0b\0\0")
        public static List<string> MultiStringToList(char[] AMultiString)
        {
            List<string> list = new List<string>();
            foreach (string sItem in new string(AMultiString).Split('\0'))
            {
                // Stops at the first empty item, so 'a\0\0b' yields only 'a', and an empty array
                // yields an empty list.
                if (sItem == "") break;
                list.Add(sItem);
            }
            return list;
        }

        // Splits a command line into its arguments; quoted arguments may hold spaces
        public static string[] ParseCmdlineStr(string ACmdLine)
        {
            // Each match is either a whole quoted run or a run of non-space characters. For
            // example, run "a b" -x gives run, a b and -x once the quotes are trimmed.
            MatchCollection matches = Regex.Matches(ACmdLine, "\"[^\"]*\"|\\S+");
            string[] args = new string[matches.Count];
            for (int i = 0; i < matches.Count; i++)
                args[i] = matches[i].Value.Trim('"');
            return args;
        }

        #endregion

        #region UI

        public static bool IsTextTrimming(TextBlock ATextBlock)
        {
            // Measuring with unlimited space gives the text's full width, which is compared with
            // the width it actually received in layout.
            ATextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return ATextBlock.DesiredSize.Width > ATextBlock.ActualWidth;
        }

        #endregion
    }
}
