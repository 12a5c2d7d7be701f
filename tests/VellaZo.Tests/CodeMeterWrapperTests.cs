using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CodeMeterApi_AS;
using Xunit;
using Lic = CodeMeterApi_AS.CodeMeterWrapper.License;
using Type = CodeMeterApi_AS.CodeMeterWrapper.ContainerType;

namespace VellaZo.Tests
{
    /// <summary>
    /// The rules of the CodeMeter wrapper the wizard rests on: version comparison, aggregation of
    /// a ticket's licences, the container lookup, and the licence gateway's refusal (stand-in on
    /// 127.0.0.1:18797; nothing listens on 18799).
    /// </summary>
    public class CodeMeterWrapperTests
    {
        const string Ticket = "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE";
        static readonly Lazy<string> gateway = new Lazy<string>(() =>
        {
            LicenseServers.LicenseGatewayStandIn standIn = new LicenseServers.LicenseGatewayStandIn(18797);
            standIn.Start();
            return standIn.BaseUrl + "lc-prod/gateways/";
        });

        [Theory]
        [InlineData(6, 60, 100, 5, true)]
        [InlineData(6, 60, 100, 4, false)]
        [InlineData(6, 60, 99, 9, false)]
        [InlineData(6, 59, 200, 9, false)]
        [InlineData(6, 61, 0, 0, true)]
        [InlineData(7, 0, 0, 0, true)]
        [InlineData(5, 99, 999, 999, false)]
        public void VersionsCompareFromMajorToRevision(int major, int minor, int build, int revision, bool greaterOrEqual)
        {
            Assert.Equal(greaterOrEqual, CodeMeterWrapper.IsVersion1GreaterOrEqualVersion2(major, minor, build, revision, 6, 60, 100, 5));
        }

        static Lic License(uint id, string name, string state, string container = null, string host = null, bool dongle = false)
        {
            return new Lic
            {
                licenseId = id, name = name, state = state, cmcontainer = container, host = host, deactivatable = true,
                containerTypes = new List<Type> { new Type { firmCode = 6000020, cmActId = "1000" }, new Type { firmCode = CodeMeterWrapper.OldEvviVanDongleFirmCode, dongle = dongle } }
            };
        }

        [Fact]
        public void TicketLicensesAreAggregatedByStateProductAndContainer()
        {
            List<Lic> licenses = new List<Lic>
            {
                License(1, "A", "NotActivated"), License(2, "B", "NotActivated"), License(3, "A", "NotActivated", dongle: true), License(4, "A", "NotActivated"),
                License(5, "A", "Activated", "130-1", "PC1"), License(6, "A", "Activated", "3-7", "PC2"), License(7, "A", "Activated", "130-1", "PC1"),
                License(8, "A", "Activated", "130-9", "OLD"), License(9, "A", "Activated", "130-1"), License(10, "A", "NotConfirmed", "130-1"),
            };
            licenses[7].reactivatable = true;
            licenses[8].replacement = true;
            licenses[6].deactivatable = false;

            CodeMeterWrapper.TicketInfo info = new CodeMeterWrapper.TicketInfo(Ticket, licenses);

            Assert.Equal(Ticket, info.ticket);
            Assert.Equal(new[] { "A:1,4", "B:2", "A:3" }, info.nonActivatedLicenses.Select(l => l + ":" + String.Join(",", l.licenseIds)));
            Assert.All(info.nonActivatedLicenses, l => Assert.True(l.notActivated && l.GetContainer() == null && l.licenseCount == l.licenseIds.Count));
            Assert.Equal(new[] { -1, 1 }, info.nonActivatedLicenses.Where(l => l.name == "A").Select(l => l.HasCmDongleContainerType()));
            Assert.Equal(1, info.nonActivatedLicenses[2].GetFirstContainerTypeIndexWithOldEvviVanDongleFirmCode());
            Assert.Equal(new[] { "130-1:5:True", "3-7:6:True", "130-1:7:False" }, info.activatedLicenses.Select(l => l.GetContainer() + ":" + String.Join(",", l.licenseIds) + ":" + l.canBeDeactivated));
            CodeMeterWrapper.AggregatedLicenses restorable = Assert.Single(info.activatedAndCanBeReactivatedLicenses);
            Assert.True(restorable.canBeReactivated && !restorable.canBeDeactivated && restorable.referenceLicense.cmcontainer == "130-9");
            Assert.True(Assert.Single(info.replacementLicenses).isReplacementLicense);
            Assert.Equal("130-1", Assert.Single(info.activatedButNotConfirmedLicenses).containers[0]);
            Assert.Equal(new Dictionary<string, string> { { "130-1", "PC1" }, { "3-7", "PC2" }, { "130-9", "OLD" } }, info.hostOfContainer);
        }

        [Theory]
        [InlineData(Ticket, CodeMeterWrapper.ReturnType.ServerError, "refuses the request 'ticketinfo'")]
        [InlineData("AAAAA-BBBBB", CodeMeterWrapper.ReturnType.UnknownTicket, "unknown")]
        [InlineData(null, CodeMeterWrapper.ReturnType.ServerError, "cannot be reached")]
        public void TicketLookupRefusalsMapToTheWizardsReturnTypes(string ticket, CodeMeterWrapper.ReturnType expected, string message)
        {
            string url = ticket == null ? "http://127.0.0.1:18799/lc-prod/gateways/" : gateway.Value;
            Assert.Equal(expected, CodeMeterWrapper.GetTicketInfo(url, ticket ?? Ticket, out CodeMeterWrapper.TicketInfo info, out string extendedMessage));
            Assert.Null(info);
            Assert.Contains(message, extendedMessage);
        }

        [Fact]
        public void EveryGatewayRequestIsRefused()
        {
            string url = gateway.Value;
            List<uint> ids = new List<uint> { 1, 2 };
            string[] rau = new string[5];
            ErrorCodes[] results =
            {
                CodeMeterWrapper.DoActivation(false, url, Ticket, 6000020, "<rac/>", ids, "1000", out rau[0]),
                CodeMeterWrapper.DoActivation2(url, Ticket, 6000020, "<rac/>", ids, "1000", "130-1", out rau[1]),
                CodeMeterWrapper.DoDeactivation(url, Ticket, 6000020, "<rac/>", ids, "1000", "130-1", out rau[2]),
                CodeMeterWrapper.GetLicenseUpdateAgain(url, Ticket, "130-1", out rau[3]),
                CodeMeterWrapper.GetLicenseInformationFile(url, 6000020, "1000", out rau[4]),
                CodeMeterWrapper.ConfirmLicenseUpdate(url, "<rac/>", Ticket, "130-1"),
            };
            Assert.All(results, r => Assert.Equal(ErrorCodes.RequestRefused, r));
            Assert.All(rau, Assert.Null);
        }

        static T WithRuntime<T>(Func<T> body)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, @"{ 'Hosts': [
                { 'Local': true, 'Ip': '', 'Version': '7.0', 'Containers': [
                    { 'Serial': '130-1', 'CmAct': true, 'CmActId': '1000', 'FirmItems': [ { 'FirmCode': 20 } ] },
                    { 'Serial': '130-2', 'CmAct': true, 'CmActId': '2000', 'FirmItems': [ { 'FirmCode': 20 } ] },
                    { 'Serial': '3-1', 'CmAct': false, 'FirmItems': [ { 'FirmCode': 20 }, { 'FirmCode': 10 } ] } ] },
                { 'Name': 'VM', 'Ip': '127.0.0.9', 'Version': '7.0', 'VirtualMachine': true, 'Containers': [] } ] }");
            string before = CodeMeterWrapper.runtimeDataFile;
            CodeMeterWrapper.runtimeDataFile = file;
            try { return body(); }
            finally { CodeMeterWrapper.runtimeDataFile = before; File.Delete(file); }
        }

        [Theory]
        [InlineData(null, true, false, 20u, "1000", "130-1")]
        [InlineData("", true, false, 20u, null, "130-1 130-2")]
        [InlineData(null, false, true, 20u, "1000", "3-1")]
        [InlineData(null, true, true, 10u, null, "3-1")]
        [InlineData(null, true, false, 10u, null, "")]
        [InlineData("127.0.0.8", true, true, 20u, null, "")]
        public void ContainersAreListedByHostTypeFirmCodeAndCmActId(string host, bool cmAct, bool dongle, uint firmCode, string cmActId, string serials)
        {
            Assert.Equal(serials, WithRuntime(() => String.Join(" ", CodeMeterWrapper.GetCmContainerList(host, cmAct, dongle, firmCode, cmActId))));
        }

        [Fact]
        public void CmActContainerCannotBeCreatedInAVirtualMachine()
        {
            string lif = "<CmActLicenseInformation firmCode='20' cmActId='1000'/>";
            Assert.False(WithRuntime(() => CodeMeterWrapper.RegisterCmActLicense("127.0.0.9", lif, out string serial)));
            Assert.Equal(CodeMeter.ErrorCodes2.CmActVirtualMachineNotAllowed, CodeMeterWrapper.lastErrorCode);
            Assert.Equal(1, WithRuntime(() => CodeMeterWrapper.RegisterCmActLicense(null, lif, out string serial) ? CodeMeterWrapper.IsCmActContainer(null, serial, 20, out string name) : -9));
        }
    }
}
