/*
 * Reads feature flags from a product code. The characters from position 6 onward are parsed as an
 * integer, reduced by one and tested against the bits of LicenseFlags. HomeUse is reported when
 * its bit is set, while each other feature is available when its deactivation bit is clear. A code
 * shorter than eight characters, or one whose tail is not a number, makes every check return
 * false.
 */
using System;
using System.Diagnostics;

namespace RLACommon
{
	public class FeatureFlags
	{
		[Flags]
		private enum LicenseFlags
		{
			HomeUse = 1,
			ChatDeactivated = 2,
			ProfilesDeactivated = 4,
			SchedulesDeactivated = 8
		}

		/// <summary>
		/// Example: a code ending in "03" gives 3, minus one is 2, the ChatDeactivated bit. So
		/// IsHomeUse and IsChatAvailable return false, while profiles and schedules stay available.
		/// </summary>
		public static bool IsHomeUse(string productCode)
		{
			if (string.IsNullOrWhiteSpace(productCode) || 
				(productCode.Length < 8))
				return false;
			try
			{
				if (int.TryParse(productCode.Substring(6), out int flags))
				{
					// A tail of 0 becomes -1, which has every bit set.
					flags--;
					return (flags & (int)LicenseFlags.HomeUse) != 0;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in FeatureFlags.IsHomeUseLicense: " + ex.Message);
			}
			return false;
		}

		public static bool IsChatAvailable(string productCode)
		{
			if (string.IsNullOrWhiteSpace(productCode) ||
				(productCode.Length < 8))
				return false;
			try
			{
				if (int.TryParse(productCode.Substring(6), out int flags))
				{
					flags--;
					return (flags & (int)LicenseFlags.ChatDeactivated) == 0;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in FeatureFlags.IsChatAvailable: " + ex.Message);
			}
			return false;
		}

		public static bool IsProfileManagementAvailable(string productCode)
		{
			if (string.IsNullOrWhiteSpace(productCode) ||
				(productCode.Length < 8))
				return false;
			try
			{
				if (int.TryParse(productCode.Substring(6), out int flags))
				{
					flags--;
					return (flags & (int)LicenseFlags.ProfilesDeactivated) == 0;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in FeatureFlags.IsProfileManagementAvailable: " + ex.Message);
			}
			return false;
		}

		public static bool IsSchedulingAvailable(string productCode)
		{
			if (string.IsNullOrWhiteSpace(productCode) ||
				(productCode.Length < 8))
				return false;
			try
			{
				if (int.TryParse(productCode.Substring(6), out int flags))
				{
					flags--;
					return (flags & (int)LicenseFlags.SchedulesDeactivated) == 0;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in FeatureFlags.IsSchedulingAvailable: " + ex.Message);
			}
			return false;
		}
	}
}
