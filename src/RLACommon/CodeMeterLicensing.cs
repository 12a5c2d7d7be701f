/*
 * Asks a native licensing library how many network licenses exist for a product version and
 * technology, and decides whether enough of them are available. HasNetworkLicenseFor picks one or
 * more LicenseType values in a fixed order and passes each to CheckLicense, which calls
 * GetLicenseInfo up to twice. GetLicenseInfo packs product type and version into one integer and
 * calls the native query. It uses the full query or the quick one depending on the requested seat
 * count, and the 32- or 64-bit export depending on process bitness. During the lookup the process
 * current directory is switched to the executable's folder and restored afterwards. DLLFound
 * records whether the last lookup threw.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RLACommon
{
    public class CodeMeterLicensing
    {
        /// <summary>
        /// The ordinal of each member is multiplied by 100 and added to the version in
        /// GetLicenseInfo, so declaration order is part of the value sent to the library:
        /// PERMANENT_UFC is 1, so with version 6 it gives 106. Reordering members changes what is
        /// queried.
        /// </summary>
        public enum ProductType
        {
            PERMANENT_OLD_FC,
            PERMANENT_UFC,
            SUBSCRIPTION_365_OLD_FC,
            SUBSCRIPTION_365_UFC,
            EDU_OLD_FC,
            EDU_UFC,
            TEST_OLD_FC,
            TEST_UFC
        }

        /// <summary>
        /// Every member is a distinct single bit, so values can be combined as a mask.
        /// GetLicenseInfo casts one member to int and passes it as the product argument of the
        /// native query.
        /// </summary>
        [Flags]
        public enum LicenseType
        {
            OA_FLUIDDRAW_P = 1,
            CM_FLUIDDRAW_P = 2,
            CMA_FLUIDDRAW_P = 4,
            EDU_FLUIDDRAW_P = 0x800000,

            OA_FLUIDSIM_P = 8,
            WK_FLUIDSIM_P = 16,
            CM_FLUIDSIM_P = 32,
            CMA_FLUIDSIM_P = 64,
            HU_FLUIDSIM_P = 0x80000,

            OA_FLUIDSIM_H = 128,
            WK_FLUIDSIM_H = 256,
            CM_FLUIDSIM_H = 512,
            CMA_FLUIDSIM_H = 1024,
            HU_FLUIDSIM_H = 0x100000,

            OA_FLUIDSIM_E = 2048,
            WK_FLUIDSIM_E = 0x1000,
            CM_FLUIDSIM_E = 0x2000,
            CMA_FLUIDSIM_E = 0x4000,
            HU_FLUIDSIM_E = 0x200000,

            OA_FLUIDSIM_A = 0x8000,
            WK_FLUIDSIM_A = 0x10000,
            CM_FLUIDSIM_A = 0x20000,
            CMA_FLUIDSIM_A = 0x40000,
            HU_FLUIDSIM_A = 0x400000,

            CM_FLUIDSIM_MECLAB = 0x1000000,
            HU_FLUIDSIM_MECLAB = 0x2000000
        }

        /// <summary>
        /// Selects which LicenseType members HasNetworkLicenseFor tries, and in what order.
        /// </summary>
        public enum Technology
        {
            Pneumatics,
            Hydraulics,
            Electrical,
            MecLab
        }

        #region DllImports
        /// <summary>
        /// The four imports bind the same two entry points from a 32-bit and a 64-bit library, with
        /// cdecl calling and the server name marshalled as an ANSI string. A library is only loaded
        /// when one of its imports is first called.
        /// </summary>
        [DllImport("FTProf32.dll", EntryPoint = "getLicenseInfoQuick", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetLicenseInfoQuick_32(int product, int versionNumber,
            [MarshalAs(UnmanagedType.LPStr)] string serverNameOrIp,
            out int totalLicenses, out int usedLicenses, out uint Mask, out uint Serial);
        [DllImport("FTProf32.dll", EntryPoint = "getLicenseInfoAll", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetLicenseInfoAll_32(int product, int versionNumber,
            [MarshalAs(UnmanagedType.LPStr)] string serverNameOrIp,
            out int totalLicenses, out int usedLicenses, out uint Mask, out uint Serial);
        [DllImport("FTProf64.dll", EntryPoint = "getLicenseInfoQuick", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetLicenseInfoQuick_64(int product, int versionNumber,
            [MarshalAs(UnmanagedType.LPStr)] string serverNameOrIp,
            out int totalLicenses, out int usedLicenses, out uint Mask, out uint Serial);
        [DllImport("FTProf64.dll", EntryPoint = "getLicenseInfoAll", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetLicenseInfoAll_64(int product, int versionNumber,
            [MarshalAs(UnmanagedType.LPStr)] string serverNameOrIp,
            out int totalLicenses, out int usedLicenses, out uint Mask, out uint Serial);

        /// <summary>
        /// Dispatches on Environment.Is64BitProcess, so a process never calls into the library of
        /// the other bitness. A load or entry-point failure surfaces as an exception, which
        /// GetLicenseInfo catches.
        /// </summary>
        private static int GetLicenseInfoQuick(int licenseType, int versionAndProductType, string serverNameOrIp,
            out int totalLicenses, out int usedLicenses, out uint Mask, out uint Serial)
        {
            if (Environment.Is64BitProcess)
                return GetLicenseInfoQuick_64(licenseType, versionAndProductType, serverNameOrIp, out totalLicenses, out usedLicenses, out Mask, out Serial);
            return GetLicenseInfoQuick_32(licenseType, versionAndProductType, serverNameOrIp, out totalLicenses, out usedLicenses, out Mask, out Serial);
        }
        /// <summary>
        /// Same dispatch for the full query, which GetLicenseInfo uses when more than one seat is
        /// requested.
        /// </summary>
        private static int GetLicenseInfoAll(int licenseType, int versionAndProductType, string serverNameOrIp,
            out int totalLicenses, out int usedLicenses, out uint Mask, out uint Serial)
        {
            if (Environment.Is64BitProcess)
                return GetLicenseInfoAll_64(licenseType, versionAndProductType, serverNameOrIp, out totalLicenses, out usedLicenses, out Mask, out Serial);
            return GetLicenseInfoAll_32(licenseType, versionAndProductType, serverNameOrIp, out totalLicenses, out usedLicenses, out Mask, out Serial);
        }
        #endregion DllImports

        /// <summary>
        /// Starts true, is set back to true at the start of each GetLicenseInfo call, and becomes
        /// false when that lookup throws. It therefore describes only the most recent lookup.
        /// </summary>
        public bool DLLFound { get; protected set; } = true;

        /// <summary>
        /// result of calling GetLicenseInfoAll or GetLicenseInfoQuick
        /// 0 = success, other values = error
        /// </summary>
        /// <param name="productVersion"></param>
        /// <param name="licType">Searched license type</param>
        /// <param name="min_lic">Searched count of licenses</param>
        /// <returns>integer[signCode, totalLicences, usedLicenses]</returns>
        private int[] GetLicenseInfo(int productVersion, LicenseType licType, int min_lic)
        {
            int totalLicenses = 0;  // Outparameter, number of available licenses
            int usedLicenses = 0;   // Outparameter, number of licenses currently in use
            int signCode = -1;      // Outparameter, 0 Licensecode is OK, else error.
            // The current directory is remembered here and restored after the try block, whether
            // the lookup succeeded or threw. While the native call runs, relative paths resolve
            // against the executable's folder.
            string dir = Directory.GetCurrentDirectory();
            try
            {
                Directory.SetCurrentDirectory(Path.GetDirectoryName(Application.ExecutablePath));
                DLLFound = true;
                // Only version 6 first tries the UFC product type, for example 100 * 1 + 6 = 106.
                // If that reports zero licenses, the older product type below is queried as well,
                // and its result replaces this one.
                if (productVersion == 6)
                {
                    ProductType productTypeUfc = ProductType.PERMANENT_UFC;
                    int versionAndProductTypeUfc = 100 * (int)productTypeUfc + productVersion;
                    // A request for more than one seat uses the full query. A request for 1, 0 or
                    // a negative count uses the quick one.
                    if (min_lic > 1)
                        signCode = GetLicenseInfoAll((int)licType, versionAndProductTypeUfc, null, out totalLicenses, out usedLicenses, out _, out _);
                    else
                        signCode = GetLicenseInfoQuick((int)licType, versionAndProductTypeUfc, null, out totalLicenses, out usedLicenses, out _, out _);
                }

                // perpetual license?
                if (totalLicenses == 0)
                {
                    // PERMANENT_OLD_FC is 0, so the encoded value is just the version (5 stays 5).
                    // This block runs for every version other than 6, and for version 6 whenever
                    // the UFC query returned no licenses.
                    ProductType productTypePermanent = ProductType.PERMANENT_OLD_FC;  // 0
                    int versionAndProductTypePermanent = 100 * (int)productTypePermanent + productVersion;
                    if (min_lic > 1)
                        signCode = GetLicenseInfoAll((int)licType, versionAndProductTypePermanent, null, out totalLicenses, out usedLicenses, out _, out _);
                    else
                        signCode = GetLicenseInfoQuick((int)licType, versionAndProductTypePermanent, null, out totalLicenses, out usedLicenses, out _, out _);
                }
            }
            catch
            {
                // Any exception, including a missing library or entry point, lands here and forces
                // signCode back to -1. The counts keep whatever they held before the throw.
                DLLFound = false;
                signCode = -1;
            }
            Directory.SetCurrentDirectory(dir);

            return new[] { signCode, totalLicenses, usedLicenses };
        }

        /// <summary>
        /// Returns true only when signCode is 0 and the total license count reaches min_lic. Used
        /// licenses are never subtracted, so a total of 5 with 5 in use still satisfies min_lic 3.
        /// </summary>
        private bool CheckLicense(int productVersion, LicenseType licType, int min_lic)
        {
            try
            {
                var reti = GetLicenseInfo(productVersion, licType, min_lic);
                // The retry condition checks for at least one license, not for min_lic. A first
                // answer of code 0 with a total of 2 and min_lic 3 is therefore not retried and
                // yields false.
                if(reti[0] != 0 || reti[1] < 1)
                    reti = GetLicenseInfo(productVersion, licType, min_lic); // Second attempt, sometimes it takes a while for the server to be found.

                // signCode == 0 -> license found and valid, found licenses available?
                if (reti[0] == 0 && reti[1] >= min_lic)
                    return true;
            }
            catch(Exception exception)
            {
                // Exceptions that escape GetLicenseInfo, such as a failure while restoring the
                // directory, are traced, and the check reports false.
                Trace.WriteLine("Exception in Licensing.CheckLicense: " + exception.Message);
            }

            return false;
        }

        /// <summary>
        /// The CM_ type is tried first for every technology. Only for version 5 are the CMA_ and
        /// WK_ types tried next, in that order, and MecLab has only its CM_ type. The first success
        /// returns true, and any other technology value returns false. Each check can make two
        /// lookups, so version 5 may reach the library up to six times.
        /// </summary>
        public virtual bool HasNetworkLicenseFor(int productVersion, Technology tech, int min_lic)
        {
            switch (tech)
            {
                case Technology.Pneumatics:
                    if (CheckLicense(productVersion, LicenseType.CM_FLUIDSIM_P, min_lic))
                        return true;
                    if (productVersion == 5 && CheckLicense(productVersion, LicenseType.CMA_FLUIDSIM_P, min_lic))
                        return true;
                    if (productVersion == 5 && CheckLicense(productVersion, LicenseType.WK_FLUIDSIM_P, min_lic))
                        return true;
                    break;

                case Technology.Hydraulics:
                    if (CheckLicense(productVersion, LicenseType.CM_FLUIDSIM_H, min_lic))
                        return true;
                    if (productVersion == 5 && CheckLicense(productVersion, LicenseType.CMA_FLUIDSIM_H, min_lic))
                        return true;
                    if (productVersion == 5 && CheckLicense(productVersion, LicenseType.WK_FLUIDSIM_H, min_lic))
                        return true;
                    break;

                case Technology.Electrical:
                    if (CheckLicense(productVersion, LicenseType.CM_FLUIDSIM_E, min_lic))
                        return true;
                    if (productVersion == 5 && CheckLicense(productVersion, LicenseType.CMA_FLUIDSIM_E, min_lic))
                        return true;
                    if (productVersion == 5 && CheckLicense(productVersion, LicenseType.WK_FLUIDSIM_E, min_lic))
                        return true;
                    break;

                case Technology.MecLab:
                    if (CheckLicense(productVersion, LicenseType.CM_FLUIDSIM_MECLAB, min_lic))
                        return true;
                    break;
            }

            return false;
        }
    }
}
