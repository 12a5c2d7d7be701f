// Starts the stand-ins of this folder: the CodeMeter licence gateway (refuses every request) and
// the company's attribute server, both on 127.0.0.1.
// Usage: LicenseServers.exe [gatewayPort (8795)] [attributeServerPort (8796)]
using System;
using System.Threading;

namespace LicenseServers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int gatewayPort = args.Length > 0 ? int.Parse(args[0]) : 8795;
            int attributePort = args.Length > 1 ? int.Parse(args[1]) : 8796;
            using (LicenseGatewayStandIn gateway = new LicenseGatewayStandIn(gatewayPort))
            using (AttributeServerStandIn attributes = new AttributeServerStandIn(attributePort, gateway.BaseUrl))
            {
                gateway.Start();
                attributes.Start();
                Console.WriteLine("licence gateway on " + gateway.BaseUrl + ", attribute server on " + attributes.BaseUrl + "attributes");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
