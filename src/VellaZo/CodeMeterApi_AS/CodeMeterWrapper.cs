using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CodeMeter;
using CodeMeterRuntime;

namespace CodeMeterApi_AS
{
    /// <summary>
    /// The company's wrapper around the CodeMeter runtime (containers on the local host and on
    /// CodeMeter network servers) and the licence gateway (tickets, activation, update,
    /// deactivation). Runtime calls go to the runtime named by the setting "CodeMeterRuntimeData";
    /// gateway calls go over HTTP to the gateway URL the caller passes.
    /// </summary>
    public static partial class CodeMeterWrapper
    {
        public enum ReturnType
        {
            Ok = 0,
            UnknownTicket,
            ServerError,
            UnknownError
        }

        /// <summary>
        /// Result codes of the gateway calls, under the name the deactivation uses.
        /// </summary>
        public static class ReturnCode
        {
            public const ErrorCodes Ok = ErrorCodes.OK;
        }

        /// <summary>
        /// Data file of the CodeMeter runtime, relative to the program's folder.
        /// </summary>
        private static readonly string runtimeDataFile = ConfigurationManager.AppSettings["CodeMeterRuntimeData"] ?? "runtime.json";

        /// <summary>
        /// Error of the last runtime call that failed.
        /// </summary>
        public static ErrorCodes2 lastErrorCode;

        private static CmRuntime Runtime
        {
            get
            {
                return CmRuntime.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, runtimeDataFile));
            }
        }

        /// <summary>
        /// Runs one runtime call; a failure sets lastErrorCode and gives the fallback value.
        /// </summary>
        private static T RuntimeCall<T>(Func<CmRuntime, T> call, T failed)
        {
            try
            {
                lastErrorCode = ErrorCodes2.NoError;
                return call(Runtime);
            }
            catch (CmRuntimeException e)
            {
                lastErrorCode = e.Code;
            }
            catch (IOException)
            {
                lastErrorCode = ErrorCodes2.LibraryNotFound;
            }
            return failed;
        }

        /// <summary>
        /// CodeMeter network servers on the LAN, without this machine. Returns their number, or
        /// -1 when the runtime cannot be asked.
        /// </summary>
        public static int GetNonLocalLanServers(out string[] ips, out string[] names)
        {
            CmHost[] servers = RuntimeCall(r => r.Hosts.Where(h => !h.Local && h.ServiceRunning).ToArray(), null);
            ips = servers?.Select(h => h.Ip).ToArray() ?? new string[0];
            names = servers?.Select(h => h.Name).ToArray() ?? new string[0];
            return servers == null ? -1 : servers.Length;
        }

        /// <summary>
        /// Version of the runtime on a LAN server, or on this machine for a null or empty address.
        /// False when no runtime answers there.
        /// </summary>
        public static bool GetRunningCodemeterVersion(string serverIp, out int major, out int minor, out int build, out int revision, out bool serviceRunning)
        {
            major = minor = build = revision = 0;
            CmHost host = RuntimeCall(r => r.GetHost(serverIp), null);
            serviceRunning = host != null && host.ServiceRunning;
            if (host == null)
            {
                return false;
            }
            int[] parts = (host.Version ?? "").Split('.').Select(p => int.TryParse(p, out int n) ? n : 0).Concat(new int[4]).ToArray();
            major = parts[0];
            minor = parts[1];
            build = parts[2];
            revision = parts[3];
            return true;
        }

        public static bool IsVersion1GreaterOrEqualVersion2(int major1, int minor1, int build1, int revision1, int major2, int minor2, int build2, int revision2)
        {
            int[] version1 = { major1, minor1, build1, revision1 };
            int[] version2 = { major2, minor2, build2, revision2 };
            for (int i = 0; i < version1.Length; i++)
            {
                if (version1[i] != version2[i])
                {
                    return version1[i] > version2[i];
                }
            }
            return true;
        }

        /// <summary>
        /// Serials of the containers on host that hold firmCode: CmActLicenses (of cmActId, when
        /// one is given) and/or CmDongles.
        /// </summary>
        public static string[] GetCmContainerList(string host, bool cmAct, bool cmDongle, uint firmCode, string cmActId)
        {
            return RuntimeCall(r => r.GetHost(host).Containers
                .Where(c => c.CmAct ? cmAct && (String.IsNullOrEmpty(cmActId) || c.CmActId == cmActId) : cmDongle)
                .Where(c => c.FirmItems.Any(f => f.FirmCode == firmCode))
                .Select(c => c.Serial).ToArray(), new string[0]);
        }

        /// <summary>
        /// 1 for a CmActLicense, 0 for another container holding firmCode, -1 when there is none.
        /// </summary>
        public static int IsCmActContainer(string host, string serial, uint firmCode, out string name)
        {
            CmContainer container = RuntimeCall(r => r.GetHost(host).Containers.FirstOrDefault(c => c.Serial == serial && c.FirmItems.Any(f => f.FirmCode == firmCode)), null);
            name = container?.Serial;
            return container == null ? -1 : container.CmAct ? 1 : 0;
        }

        /// <summary>
        /// The remote context of one firm code of a container, or null.
        /// </summary>
        public static string GetRemoteContext(string host, string serial, uint firmCode)
        {
            return RuntimeCall(r => r.GetRemoteContext(host, serial, firmCode), null);
        }

        /// <summary>
        /// Imports a remote update and gives the serial of the container it was for.
        /// </summary>
        public static bool SetRemoteUpdate(string host, string rau, out string serial)
        {
            serial = RuntimeCall(r => r.ImportRemoteUpdate(host, rau), null);
            return serial != null;
        }

        /// <summary>
        /// Creates a CmActLicense container from a licence information file.
        /// </summary>
        public static bool RegisterCmActLicense(string host, string lif, out string serial)
        {
            serial = RuntimeCall(r => r.CreateCmActContainer(host, lif), null);
            return serial != null;
        }

        /// <summary>
        /// Silent mode: activates all licences of the first free licence with a CmActLicense
        /// container type into a CmActLicense container on targetIp (this machine when empty),
        /// creating the container when there is none, and writes each step to logFile.
        /// </summary>
        public static bool ActivateFirstCmActLicense(string gatewayUrl, string ticket, string targetIp, string logFile)
        {
            Action<string> log = text =>
            {
                if (!String.IsNullOrEmpty(logFile))
                {
                    try
                    {
                        File.AppendAllText(logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
                    }
                    catch (Exception)
                    {
                    }
                }
            };
            string target = String.IsNullOrEmpty(targetIp) ? "the local host" : targetIp;
            log("Activation of ticket " + ticket + " on " + target + " through " + (gatewayUrl ?? "no gateway"));

            TicketInfo info;
            string message;
            ReturnType lookup = GetTicketInfo(gatewayUrl, ticket, out info, out message);
            if (lookup != ReturnType.Ok)
            {
                log("Ticket lookup failed (" + lookup + "): " + message);
                return false;
            }
            AggregatedLicenses license = info.nonActivatedLicenses.FirstOrDefault(l => l.HasCmActContainerType() >= 0);
            if (license == null)
            {
                log("The ticket has no free license for a CmActLicense container.");
                return false;
            }
            log("License: " + license.name + ", " + license.licenseCount + " license(s)");

            uint firmCode = 0;
            string cmActId = null, serial = null, rac = null;
            for (int i = 0; i < license.numOfcontainerTypes && rac == null; i++)
            {
                if (!license.IsCmAct(i)) { continue; }
                firmCode = license.GetFirmCode(i);
                cmActId = license.GetCmActId(i);
                foreach (string aSerial in GetCmContainerList(targetIp, true, false, firmCode, cmActId))
                {
                    serial = aSerial;
                    rac = GetRemoteContext(targetIp, serial, firmCode);
                    if (rac != null) { break; }
                }
            }
            if (rac == null)
            {
                int type = license.HasCmActContainerType();
                firmCode = license.GetFirmCode(type);
                cmActId = license.GetCmActId(type);
                string lif;
                ErrorCodes lifResult = GetLicenseInformationFile(gatewayUrl, firmCode, cmActId, out lif);
                if (lifResult != ErrorCodes.OK)
                {
                    log("Cannot download the license information file: " + GetErrorMessage(lifResult));
                    return false;
                }
                if (!RegisterCmActLicense(targetIp, lif, out serial))
                {
                    log("Cannot create a CmActLicense container: " + lastErrorCode);
                    return false;
                }
                log("Created CmActLicense container " + serial);
                rac = GetRemoteContext(targetIp, serial, firmCode);
                if (rac == null)
                {
                    log("Cannot read the context of container " + serial + ": " + lastErrorCode);
                    return false;
                }
            }
            log("Container " + serial + ", firm code " + firmCode);

            string rau;
            ErrorCodes result = DoActivation(false, gatewayUrl, ticket, firmCode, rac, license.licenseIds, cmActId, out rau);
            if (result != ErrorCodes.OK || rau == null)
            {
                log("Activation refused by the license gateway: " + GetErrorMessage(result));
                return false;
            }
            if (!SetRemoteUpdate(targetIp, rau, out serial))
            {
                log("Cannot import the license update: " + lastErrorCode);
                return false;
            }
            string receipt = GetRemoteContext(targetIp, serial, firmCode);
            if (receipt == null)
            {
                log("Cannot read the receipt of container " + serial + ": " + lastErrorCode);
                return false;
            }
            result = ConfirmLicenseUpdate(gatewayUrl, receipt, ticket, serial);
            if (result != ErrorCodes.OK)
            {
                log("Cannot confirm the activation: " + GetErrorMessage(result));
                return false;
            }
            log("Activated " + license.licenseCount + " license(s) of " + license.name + " in container " + serial);
            return true;
        }
    }
}
