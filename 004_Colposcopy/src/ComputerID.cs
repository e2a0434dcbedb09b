using System;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace Colposcopy
{
    /// <summary>
    /// Identifies this PC for the licence's sid, read through WMI. checkLicense tells the kinds
    /// apart by length: a board serial is under 50 characters, a hardware fingerprint exactly 64,
    /// a UUID any other length. Where the machine cannot tell (no WMI), each throws.
    /// </summary>
    public static class ComputerID
    {
        /// <summary>
        /// The SMBIOS system UUID (36 characters) followed by the processor id (16 hex digits on
        /// x86/x64): 52 characters.
        /// </summary>
        public static string UUID()
        {
            return Wmi("Win32_ComputerSystemProduct", "UUID") + Wmi("Win32_Processor", "ProcessorId");
        }

        /// <summary>
        /// The serial number of the main board.
        /// </summary>
        public static string BoardSn()
        {
            return Wmi("Win32_BaseBoard", "SerialNumber");
        }

        /// <summary>
        /// SHA-256 of the UUID and the board serial, as 64 upper-case hex digits.
        /// </summary>
        public static string GetHardwareFingerprint()
        {
            using (SHA256 sha = SHA256.Create()) {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(UUID() + "|" + BoardSn()));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash) {
                    sb.Append(b.ToString("X2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// The first non-empty value of the property in the WMI class, trimmed; throws when
        /// there is none.
        /// </summary>
        private static string Wmi(string wmiClass, string property)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass)) {
                foreach (ManagementObject mo in searcher.Get()) {
                    object value = mo[property];
                    if (value != null && value.ToString().Trim() != "") {
                        return value.ToString().Trim();
                    }
                }
            }
            throw new InvalidOperationException(wmiClass + "." + property + " is not available");
        }
    }
}
