/*
 * Reaches the service controller through reflection, fetching members as MethodInfo by their
 * compiled names so they can be invoked on a controller held only as Object. Property getters are
 * looked up as get_StartType and get_Status. A nested filter picks the System.ServiceProcess
 * assembly by its simple name.
 */
namespace CodeMeter
{
    using System;
    using System.Reflection;
    using System.ServiceProcess;

    internal static partial class ServiceHelper
    {
        /// <summary>
        /// Includes the ".exe" extension, unlike the bare process name used with
        /// GetProcessesByName, and is joined to the assembly's folder when the local path is built.
        /// </summary>
        private const String ExecutableName = "CodeMeter.exe";

        private static Assembly serviceProcessAssembly;

        private static Type serviceControllerType;

        private static Object serviceController;

        internal static String GetExecutableName()
        {
            return ExecutableName;
        }

        private static MethodInfo GetStartTypeMethod()
        {
            // Properties are reached through their getter methods, and GetMethod returns null if
            // no such member exists.
            return GetServiceControllerType().GetMethod("get_StartType");
        }

        private static MethodInfo GetStatusMethod()
        {
            return GetServiceControllerType().GetMethod("get_Status");
        }

        private static MethodInfo GetWaitForStatusMethod()
        {
            // The parameter types pick the overload that takes a timeout, because a lookup by name
            // alone would be ambiguous between the two WaitForStatus overloads.
            return GetServiceControllerType().GetMethod("WaitForStatus", new Type[] { typeof(ServiceControllerStatus), typeof(TimeSpan) });
        }

        private static MethodInfo GetRefreshMethod()
        {
            return GetServiceControllerType().GetMethod("Refresh");
        }

        [Serializable]
        private sealed class ServiceAssemblyFilter
        {
            public static readonly ServiceAssemblyFilter Instance = new ServiceAssemblyFilter();

            public static Func<AssemblyName, Boolean> ServiceFilter;
            internal Boolean IsServiceAssembly(AssemblyName assemblyName)
            {
                // Only the simple name is compared, ordinal and case-sensitive, so any version or
                // culture of the assembly matches.
                return assemblyName.Name.Equals("System.ServiceProcess");
            }
        }
    }
}
