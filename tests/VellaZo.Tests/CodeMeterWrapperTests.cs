/*
 * Checks the CodeMeterWrapper rules: version comparison, the grouping of a ticket's licences into
 * aggregated lists, the container list filtered by host, container kind, firm code and cmActId,
 * and GetTicketInfo's result when no gateway answers. Licences are built by a helper that gives
 * each one two container types, so the grouping and container-type lookups have something to tell
 * apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeMeterApi_AS;
using Xunit;
using Lic = CodeMeterApi_AS.CodeMeterWrapper.License;
using Type = CodeMeterApi_AS.CodeMeterWrapper.ContainerType;

namespace VellaZo.Tests
{
    /// <summary>
    /// The rules of the CodeMeter wrapper the wizard rests on: version comparison, aggregation of
    /// a ticket's licences, the container lookup (runtime.json) and an unreachable licence gateway
    /// (nothing listens on 127.0.0.1:18799).
    /// </summary>
    public class CodeMeterWrapperTests
    {
        const string Ticket = "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE";

        [Theory]
        [InlineData(6, 60, 100, 5, true)]
        [InlineData(6, 60, 100, 4, false)]
        [InlineData(6, 61, 0, 0, true)]
        public void VersionsCompareFromMajorToRevision(int major, int minor, int build, int revision, bool greaterOrEqual)
        {
            Assert.Equal(greaterOrEqual, CodeMeterWrapper.IsVersion1GreaterOrEqualVersion2(major, minor, build, revision, 6, 60, 100, 5));
        }

        /// <summary>
        /// The first container type uses firm code 100002 with cmActId "1000"; the second uses
        /// OldEvviVanDongleFirmCode and carries the dongle flag. Deactivatable starts out true.
        /// </summary>
        static Lic License(uint id, string name, string state, string container = null, string host = null, bool dongle = false)
        {
            return new Lic
            {
                licenseId = id, name = name, state = state, cmcontainer = container, host = host, deactivatable = true,
                containerTypes = new List<Type> { new Type { firmCode = 100002, cmActId = "1000" }, new Type { firmCode = CodeMeterWrapper.OldEvviVanDongleFirmCode, dongle = dongle } }
            };
        }

        [Fact]
        public void TicketLicensesAreAggregatedByStateProductAndContainer()
        {
            List<Lic> licenses = new List<Lic>
            {
                License(1, "A", "NotActivated"), License(2, "B", "NotActivated"), License(3, "A", "NotActivated", dongle: true), License(4, "A", "NotActivated"),
                License(5, "A", "Activated", "1-1", "PC1"), License(6, "A", "Activated", "2-7", "PC2"), License(7, "A", "Activated", "1-1", "PC1"),
                License(8, "A", "Activated", "1-9", "OLD"), License(9, "A", "Activated", "1-1"), License(10, "A", "NotConfirmed", "1-1"),
            };
            // Index 7 is licence 8, index 8 is licence 9 and index 6 is licence 7.
            licenses[7].reactivatable = true;
            licenses[8].replacement = true;
            licenses[6].deactivatable = false;

            CodeMeterWrapper.TicketInfo info = new CodeMeterWrapper.TicketInfo(Ticket, licenses);

            Assert.Equal(Ticket, info.ticket);
            // Licences 1 and 4 share name A and container types, so they form one group; licence 3
            // differs only by its dongle flag and gets its own. The aggregate's string form is its
            // name.
            Assert.Equal(new[] { "A:1,4", "B:2", "A:3" }, info.nonActivatedLicenses.Select(l => l + ":" + String.Join(",", l.licenseIds)));
            Assert.All(info.nonActivatedLicenses, l => Assert.True(l.notActivated && l.GetContainer() == null && l.licenseCount == l.licenseIds.Count));
            // The group without a dongle type gives -1 and the dongle group gives 1, the index of
            // its dongle container type.
            Assert.Equal(new[] { -1, 1 }, info.nonActivatedLicenses.Where(l => l.name == "A").Select(l => l.HasCmDongleContainerType()));
            Assert.Equal(1, info.nonActivatedLicenses[2].GetFirstContainerTypeIndexWithOldEvviVanDongleFirmCode());
            // Licence 7 shares container "1-1" with licence 5 but is split off because it is not
            // deactivatable.
            Assert.Equal(new[] { "1-1:5:True", "2-7:6:True", "1-1:7:False" }, info.activatedLicenses.Select(l => l.GetContainer() + ":" + String.Join(",", l.licenseIds) + ":" + l.canBeDeactivated));
            CodeMeterWrapper.AggregatedLicenses restorable = Assert.Single(info.activatedAndCanBeReactivatedLicenses);
            // A reactivatable licence goes into this list, not into activatedLicenses, and cannot
            // be deactivated.
            Assert.True(restorable.canBeReactivated && !restorable.canBeDeactivated && restorable.referenceLicense.cmcontainer == "1-9");
            Assert.True(Assert.Single(info.replacementLicenses).isReplacementLicense);
            Assert.Equal("1-1", Assert.Single(info.activatedButNotConfirmedLicenses).containers[0]);
            // Licences without a host add no entry, and "1-1" appears once although two licences
            // name PC1.
            Assert.Equal(new Dictionary<string, string> { { "1-1", "PC1" }, { "2-7", "PC2" }, { "1-9", "OLD" } }, info.hostOfContainer);
        }

        [Fact]
        public void UnreachableGatewayIsAServerError()
        {
            // Nothing listens on that port, so the call reports ServerError, leaves info null and
            // explains in extendedMessage.
            Assert.Equal(CodeMeterWrapper.ReturnType.ServerError, CodeMeterWrapper.GetTicketInfo("http://127.0.0.1:18799/lc-prod/gateways/", Ticket, out CodeMeterWrapper.TicketInfo info, out string extendedMessage));
            Assert.Null(info);
            Assert.Contains("cannot be reached", extendedMessage);
        }

        /// <summary>
        /// Serials are joined with spaces, and an empty string means no match. A null cmActId does
        /// not filter, so the second host then also yields "1-1000002"; with cmAct false or firm
        /// code 100001 only its dongle "2-2000001" remains.
        /// </summary>
        [Theory]
        [InlineData("", true, false, 100002u, "1000", "1-1000001")]
        [InlineData("127.0.0.2", true, true, 100002u, "2000", "2-2000001")]
        [InlineData("127.0.0.2", true, true, 100002u, null, "2-2000001 1-1000002")]
        [InlineData("127.0.0.2", false, true, 100002u, null, "2-2000001")]
        [InlineData("127.0.0.2", true, true, 100001u, null, "2-2000001")]
        [InlineData("127.0.0.8", true, true, 100002u, null, "")]
        public void ContainersAreListedByHostTypeFirmCodeAndCmActId(string host, bool cmAct, bool dongle, uint firmCode, string cmActId, string serials)
        {
            Assert.Equal(serials, String.Join(" ", CodeMeterWrapper.GetCmContainerList(host, cmAct, dongle, firmCode, cmActId)));
        }
    }
}
