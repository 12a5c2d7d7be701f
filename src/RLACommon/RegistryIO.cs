using System;
using Microsoft.Win32;

namespace RLACommon
{
    public static class RegistryIO
    {
        /// <summary>
        /// Writes one string value; on failure returns false and sets error.
        /// </summary>
        public static bool Write(string fullKeyPath, string valueName, string value, ref string error)
        {
            try
            {
                Registry.SetValue(fullKeyPath, valueName, value ?? "");
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }
    }
}
