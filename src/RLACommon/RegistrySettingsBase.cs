/*
 * Stores settings objects in the registry through reflection. GetSettingProperties picks the
 * properties, Save writes each one as a value named after the property under fKeyPath, and Load
 * reads them back with the conversions that Save's encoding needs. Each property has its own try
 * block, so a failing value is traced and skipped while the others still load or save.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Win32;

namespace RLACommon
{
    /// <summary>
    /// Stores the public read/write bool, int and string properties of the derived class as
    /// values under one registry key (Mono keeps them in ~/.mono/registry).
    /// </summary>
    public abstract class RegistrySettingsBase
    {
        private readonly string fKeyPath;

        /// <param name="fullKeyPath">Key including the root, e.g. @"HKEY_CURRENT_USER\Software\...".</param>
        protected RegistrySettingsBase(string fullKeyPath)
        {
            fKeyPath = fullKeyPath;
        }

        /// <summary>
        /// Replaces property values with the stored ones; properties without a stored value keep
        /// their current value.
        /// </summary>
        public void Load()
        {
            foreach (PropertyInfo prop in GetSettingProperties())
            {
                try
                {
                    // With a null default, a missing key and a missing value both give null, so
                    // the property keeps its current value.
                    object value = Registry.GetValue(fKeyPath, prop.Name, null);
                    if (value == null)
                        continue;
                    // Save stores a bool as DWORD 1 or 0, and any nonzero DWORD reads as true (2
                    // gives true). A string value must be "True" or "False" in any case. Otherwise
                    // bool.Parse throws and the property keeps its value.
                    if (prop.PropertyType == typeof(bool))
                        prop.SetValue(this, value is string s ? bool.Parse(s) : Convert.ToInt32(value) != 0);
                    else if (prop.PropertyType == typeof(int))
                        prop.SetValue(this, Convert.ToInt32(value));
                    else
                        prop.SetValue(this, value.ToString());
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Exception in RegistrySettingsBase.Load for '" + prop.Name + "': " + ex.Message);
                }
            }
        }

        public void Save()
        {
            foreach (PropertyInfo prop in GetSettingProperties())
            {
                try
                {
                    object value = prop.GetValue(this);
                    // Bools become DWORD 1 or 0 and ints become DWORD, matching Load.
                    // Registry.SetValue creates the key when it is missing.
                    if (prop.PropertyType == typeof(bool))
                        Registry.SetValue(fKeyPath, prop.Name, (bool)value ? 1 : 0, RegistryValueKind.DWord);
                    else if (prop.PropertyType == typeof(int))
                        Registry.SetValue(fKeyPath, prop.Name, (int)value, RegistryValueKind.DWord);
                    else
                        Registry.SetValue(fKeyPath, prop.Name, (string)value ?? "", RegistryValueKind.String);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Exception in RegistrySettingsBase.Save for '" + prop.Name + "': " + ex.Message);
                }
            }
        }

        private PropertyInfo[] GetSettingProperties()
        {
            // Only public instance properties with a getter, a setter, no index parameters and
            // type bool, int or string qualify; Load and Save ignore every other property.
            return Array.FindAll(GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance),
                p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 &&
                     (p.PropertyType == typeof(bool) || p.PropertyType == typeof(int) || p.PropertyType == typeof(string)));
        }
    }
}
