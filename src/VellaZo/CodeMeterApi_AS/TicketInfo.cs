/*
 * Models a ticket's licences as the gateway lists them and groups them for display. The TicketInfo
 * constructor sorts each License into one of five lists by state and flags, and merges licences
 * that agree on list, name, container, deactivatable flag and the whole container-type list into
 * one AggregatedLicenses entry with a count and the licence ids. AggregatedLicenses answers
 * questions about container types from its first licence alone, which holds for all because merged
 * licences share those types. The constructor also records, per container serial, the host the
 * gateway named for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CodeMeterApi_AS
{
    public static partial class CodeMeterWrapper
    {
        /// <summary>
        /// Firm code of the old EvviVan dongles, tried after the other dongle container types.
        /// </summary>
        public const uint OldEvviVanDongleFirmCode = 100001;

        /// <summary>
        /// A kind of container a licence can live in.
        /// </summary>
        public class ContainerType
        {
            public uint firmCode;
            public string cmActId;
            /// <summary>
            /// IsCmAct and IsCmDongle both read this one flag, so each container type counts as
            /// exactly one of the two.
            /// </summary>
            public bool dongle;
        }

        /// <summary>
        /// One licence of a ticket as the gateway lists it. state is "NotActivated",
        /// "Activated" or "NotConfirmed"; cmcontainer and host tell where an activated licence is
        /// (cmcontainer is "" for a licence in no container).
        /// </summary>
        public class License
        {
            public uint licenseId;
            public string name;
            public string state;
            public bool replacement;
            public bool reactivatable;
            public bool deactivatable;
            public string cmcontainer;
            public string host;
            public List<ContainerType> containerTypes = new List<ContainerType>();
        }

        /// <summary>
        /// The licences of one product that share state, container and container types.
        /// </summary>
        public class AggregatedLicenses
        {
            public string name;
            public int licenseCount;
            public bool notActivated;
            public bool canBeReactivated;
            public bool canBeDeactivated;
            public bool isReplacementLicense;
            public bool notConfirmed;
            public List<string> containers = new List<string>();
            public List<uint> licenseIds = new List<uint>();
            // the first licence of the aggregate; it holds the container types
            public License referenceLicense = new License();
            /// <summary>
            /// Copy of the reference licence's container-type count; valid indexes for the getters
            /// below run from 0 to this minus one, and the list indexer throws outside that range.
            /// </summary>
            public int numOfcontainerTypes;

            public uint GetFirmCode(int typeIdx)
            {
                return referenceLicense.containerTypes[typeIdx].firmCode;
            }

            public string GetCmActId(int typeIdx)
            {
                return referenceLicense.containerTypes[typeIdx].cmActId;
            }

            public bool IsCmAct(int typeIdx)
            {
                return !referenceLicense.containerTypes[typeIdx].dongle;
            }

            public bool IsCmDongle(int typeIdx)
            {
                return referenceLicense.containerTypes[typeIdx].dongle;
            }

            /// <summary>
            /// FindIndex gives the first matching index or -1, so these methods return an index
            /// rather than a bool, and 0 means found at the start.
            /// </summary>
            public int HasCmDongleContainerType()
            {
                return referenceLicense.containerTypes.FindIndex(t => t.dongle);
            }

            public int HasCmActContainerType()
            {
                return referenceLicense.containerTypes.FindIndex(t => !t.dongle);
            }

            public int GetFirstContainerTypeIndexWithOldEvviVanDongleFirmCode()
            {
                // Matches dongle types only; a CmAct type carrying the same firm code is not
                // counted.
                return referenceLicense.containerTypes.FindIndex(t => t.dongle && t.firmCode == OldEvviVanDongleFirmCode);
            }

            /// <summary>
            /// Serial of the container the licences are in, or null for free licences.
            /// </summary>
            public string GetContainer()
            {
                // The container is part of the aggregation key, so this list holds at most one
                // serial and stays empty for licences in no container.
                return containers.Count > 0 ? containers[0] : null;
            }

            public override string ToString()
            {
                return name;
            }
        }

        /// <summary>
        /// The licences of a ticket, aggregated and sorted by what can be done with them.
        /// </summary>
        public class TicketInfo
        {
            public string ticket;
            public List<AggregatedLicenses> nonActivatedLicenses = new List<AggregatedLicenses>();
            public List<AggregatedLicenses> activatedAndCanBeReactivatedLicenses = new List<AggregatedLicenses>();
            public List<AggregatedLicenses> replacementLicenses = new List<AggregatedLicenses>();
            public List<AggregatedLicenses> activatedLicenses = new List<AggregatedLicenses>();
            public List<AggregatedLicenses> activatedButNotConfirmedLicenses = new List<AggregatedLicenses>();
            // container serial -> name of the host the gateway knows it on
            public Dictionary<string, string> hostOfContainer = new Dictionary<string, string>();

            public TicketInfo(string ticket, IEnumerable<License> licenses)
            {
                this.ticket = ticket;
                Dictionary<string, AggregatedLicenses> byKey = new Dictionary<string, AggregatedLicenses>();
                foreach (License license in licenses)
                {
                    // Turns a missing container into "" so the key and the emptiness checks below
                    // treat null and "" alike; this changes the caller's License object.
                    license.cmcontainer = license.cmcontainer ?? "";
                    List<AggregatedLicenses> list = ListOf(license);
                    // The list index keeps categories apart even when all else matches. Example:
                    // two NotActivated, non-deactivatable licences named "Pro" in no container
                    // with equal container types both give "0|Pro||False|..." and end as one
                    // aggregate with licenseCount 2 and both ids.
                    string key = Array.IndexOf(Lists, list) + "|" + license.name + "|" + license.cmcontainer + "|" + license.deactivatable + "|"
                        + String.Join(";", license.containerTypes.Select(t => t.firmCode + "," + t.cmActId + "," + t.dongle));
                    AggregatedLicenses aggregated;
                    if (!byKey.TryGetValue(key, out aggregated))
                    {
                        aggregated = new AggregatedLicenses { referenceLicense = license, name = license.name, numOfcontainerTypes = license.containerTypes.Count };
                        if (!String.IsNullOrEmpty(license.cmcontainer))
                        {
                            aggregated.containers.Add(license.cmcontainer);
                        }
                        // Exactly one of the first four flags follows from the list;
                        // canBeDeactivated also needs the deactivatable flag, which is part of the
                        // key, so it holds for every licence of the aggregate.
                        aggregated.notActivated = list == nonActivatedLicenses;
                        aggregated.notConfirmed = list == activatedButNotConfirmedLicenses;
                        aggregated.isReplacementLicense = list == replacementLicenses;
                        aggregated.canBeReactivated = list == activatedAndCanBeReactivatedLicenses;
                        aggregated.canBeDeactivated = list == activatedLicenses && license.deactivatable;
                        byKey[key] = aggregated;
                        list.Add(aggregated);
                    }
                    aggregated.licenseIds.Add(license.licenseId);
                    aggregated.licenseCount++;
                    // The host is not part of the key; when several licences name one container,
                    // the last one with a host wins.
                    if (!String.IsNullOrEmpty(license.cmcontainer) && !String.IsNullOrEmpty(license.host))
                    {
                        hostOfContainer[license.cmcontainer] = license.host;
                    }
                }
            }

            private List<AggregatedLicenses>[] Lists
            {
                get
                {
                    // Builds a new array on each call but holds the same list objects, so
                    // Array.IndexOf in the constructor finds a list by reference and yields 0 to
                    // 4.
                    return new[] { nonActivatedLicenses, activatedAndCanBeReactivatedLicenses, replacementLicenses, activatedLicenses, activatedButNotConfirmedLicenses };
                }
            }

            private List<AggregatedLicenses> ListOf(License license)
            {
                // The order of checks decides: NotActivated and NotConfirmed win over the
                // replacement flag, and replacement wins over reactivatable. Comparison is exact
                // and case-sensitive, so "Activated" or any other state goes on to the flag
                // checks.
                if (license.state == "NotActivated")
                {
                    return nonActivatedLicenses;
                }
                if (license.state == "NotConfirmed")
                {
                    return activatedButNotConfirmedLicenses;
                }
                if (license.replacement)
                {
                    return replacementLicenses;
                }
                return license.reactivatable ? activatedAndCanBeReactivatedLicenses : activatedLicenses;
            }
        }
    }
}
