// Stand-in for the CodeMeter runtime: the local CodeMeter service, the CodeMeter network servers
// on the LAN and the containers (CmActLicense and CmDongle) they hold. It is a plain device read
// from a data file (runtime.json): hosts with their runtime versions, containers with serial,
// type, CmAct id, firm codes and product items. It reads a container's remote context, imports
// a remote update and creates a CmActLicense container from a licence information file, all in
// memory for the life of the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CodeMeter;
using Newtonsoft.Json;

namespace CodeMeterRuntime
{
    public class CmRuntimeException : Exception
    {
        public readonly ErrorCodes2 Code;

        public CmRuntimeException(ErrorCodes2 code, string message) : base(message)
        {
            Code = code;
        }
    }

    public class CmProductItem
    {
        public uint LicenseId;
        public uint ProductCode;
        public int Count;
    }

    public class CmFirmItem
    {
        public uint FirmCode;
        public List<CmProductItem> ProductItems = new List<CmProductItem>();
    }

    public class CmContainer
    {
        public string Serial;
        public bool CmAct;
        public string CmActId;
        public List<CmFirmItem> FirmItems = new List<CmFirmItem>();
    }

    public class CmHost
    {
        public string Name;
        public string Ip;
        public bool Local;
        public string Version;
        public bool ServiceRunning = true;
        public bool VirtualMachine;
        public List<CmContainer> Containers = new List<CmContainer>();
    }

    public class CmRuntime
    {
        private const string CmActMask = "1";

        private static readonly Dictionary<string, CmRuntime> opened = new Dictionary<string, CmRuntime>();

        public List<CmHost> Hosts = new List<CmHost>();

        /// <summary>
        /// One device state per data file and process.
        /// </summary>
        public static CmRuntime Open(string dataFile)
        {
            string path = Path.GetFullPath(dataFile);
            lock (opened)
            {
                CmRuntime runtime;
                if (!opened.TryGetValue(path, out runtime))
                {
                    runtime = JsonConvert.DeserializeObject<CmRuntime>(File.ReadAllText(path));
                    opened[path] = runtime;
                }
                return runtime;
            }
        }

        /// <summary>
        /// null, "" and the local host's own name or address mean the local host.
        /// </summary>
        public CmHost GetHost(string host)
        {
            lock (this)
            {
                CmHost found = Hosts.FirstOrDefault(h => String.IsNullOrEmpty(host) ? h.Local : (h.Ip == host || String.Equals(h.Name, host, StringComparison.OrdinalIgnoreCase)));
                if (found == null || !found.ServiceRunning)
                {
                    throw new CmRuntimeException(ErrorCodes2.NoServerFound, "no CodeMeter server at " + (host ?? "local host"));
                }
                return found;
            }
        }

        private CmContainer GetContainer(CmHost host, string serial)
        {
            CmContainer container = host.Containers.FirstOrDefault(c => c.Serial == serial);
            if (container == null)
            {
                throw new CmRuntimeException(ErrorCodes2.BoxNotFound, "no container " + serial + " on " + host.Name);
            }
            return container;
        }

        /// <summary>
        /// The remote context of one firm item of a container: its serial, type and product items.
        /// </summary>
        public string GetRemoteContext(string host, string serial, uint firmCode)
        {
            lock (this)
            {
                CmContainer container = GetContainer(GetHost(host), serial);
                CmFirmItem firmItem = container.FirmItems.FirstOrDefault(f => f.FirmCode == firmCode);
                if (firmItem == null)
                {
                    throw new CmRuntimeException(ErrorCodes2.FirmItemNotFound, "container " + serial + " holds no firm code " + firmCode);
                }
                XElement context = new XElement("CmRemoteContext",
                    new XAttribute("serial", container.Serial),
                    new XAttribute("firmCode", firmCode),
                    new XAttribute("cmAct", container.CmAct),
                    new XAttribute("cmActId", container.CmActId ?? ""),
                    firmItem.ProductItems.Select(p => new XElement("ProductItem",
                        new XAttribute("licenseId", p.LicenseId),
                        new XAttribute("productCode", p.ProductCode),
                        new XAttribute("count", p.Count))));
                return context.ToString();
            }
        }

        /// <summary>
        /// Imports a remote update: each product item it names is set to its count (0 removes it)
        /// in the firm item of the container the update addresses. Returns that container's serial.
        /// </summary>
        public string ImportRemoteUpdate(string host, string update)
        {
            lock (this)
            {
                CmHost cmHost = GetHost(host);
                XElement root;
                try
                {
                    root = XElement.Parse(update);
                }
                catch (Exception e)
                {
                    throw new CmRuntimeException(ErrorCodes2.InvalidRemoteUpdate, e.Message);
                }
                string serial = (string)root.Attribute("serial");
                uint? firmCode = (uint?)root.Attribute("firmCode");
                if (root.Name != "CmRemoteUpdate" || serial == null || firmCode == null)
                {
                    throw new CmRuntimeException(ErrorCodes2.InvalidRemoteUpdate, "not a remote update");
                }
                CmContainer container = GetContainer(cmHost, serial);
                CmFirmItem firmItem = container.FirmItems.FirstOrDefault(f => f.FirmCode == firmCode.Value);
                if (firmItem == null)
                {
                    firmItem = new CmFirmItem { FirmCode = firmCode.Value };
                    container.FirmItems.Add(firmItem);
                }
                foreach (XElement item in root.Elements("ProductItem"))
                {
                    uint licenseId = (uint)item.Attribute("licenseId");
                    int count = (int)item.Attribute("count");
                    firmItem.ProductItems.RemoveAll(p => p.LicenseId == licenseId);
                    if (count > 0)
                    {
                        firmItem.ProductItems.Add(new CmProductItem { LicenseId = licenseId, ProductCode = (uint?)item.Attribute("productCode") ?? 0, Count = count });
                    }
                }
                return serial;
            }
        }

        /// <summary>
        /// Creates an empty CmActLicense container for the firm code and CmAct id of a licence
        /// information file. A host running in a virtual machine refuses.
        /// </summary>
        public string CreateCmActContainer(string host, string licenseInformation)
        {
            lock (this)
            {
                CmHost cmHost = GetHost(host);
                XElement root;
                try
                {
                    root = XElement.Parse(licenseInformation);
                }
                catch (Exception e)
                {
                    throw new CmRuntimeException(ErrorCodes2.InvalidLicenseInformation, e.Message);
                }
                uint? firmCode = (uint?)root.Attribute("firmCode");
                if (root.Name != "CmActLicenseInformation" || firmCode == null)
                {
                    throw new CmRuntimeException(ErrorCodes2.InvalidLicenseInformation, "not a licence information file");
                }
                if (cmHost.VirtualMachine)
                {
                    throw new CmRuntimeException(ErrorCodes2.CmActVirtualMachineNotAllowed, cmHost.Name + " runs in a virtual machine");
                }
                int next = 1000001;
                foreach (CmContainer c in Hosts.SelectMany(h => h.Containers).Where(c => c.Serial.StartsWith(CmActMask + "-")))
                {
                    next = Math.Max(next, int.Parse(c.Serial.Substring(CmActMask.Length + 1)) + 1);
                }
                CmContainer container = new CmContainer { Serial = CmActMask + "-" + next, CmAct = true, CmActId = (string)root.Attribute("cmActId") };
                container.FirmItems.Add(new CmFirmItem { FirmCode = firmCode.Value });
                cmHost.Containers.Add(container);
                return container.Serial;
            }
        }
    }
}
