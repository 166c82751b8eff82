using System.IO;
using Raldatro.DrareTro.Base.Dns;

/// <summary>
/// A server's configuration for server-to-server traffic: its own domain, a server listener, the S2S gateway with
/// dialback, and the DNS file (DrareTroDns.xml, read before any DNS lookup) that points the other domain at this machine.
/// </summary>
public static class S2SConfig
{
    public static string Edit(string xml, string domain, int s2sPort, string domainXml = "")
    {
        if (domain != "localhost") xml = xml.Replace("localhost\"", domain + "\"");
        return xml
            .Replace("<listener ", "<listener ip=\"127.0.0.1\" port=\"" + s2sPort + "\" minbuffer=\"1024\" maxbuffer=\"65536\" securitytype=\"none\""
                + " newsocketcategory=\"server\" newsocketdirection=\"inbound\" newsocketstreamtype=\"xmpp\" streamtypes=\"xmpp;\" />\n<listener ")
            .Replace("</domain>", domainXml + "</domain>")
            .Replace("<packetvalidation ", "<gateway prefix=\"s2s\" path=\"Raldatro.DrareTro.Server.ServerCore.dll\""
                + " type=\"Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer.S2SGateway\""
                + " configurationtype=\"Raldatro.DrareTro.Server.ServerCore.Configuration.S2SGatewayConfig\""
                + " enabled=\"True\" dnsserver=\"127.0.0.1\" dnsretries=\"1\" connectretries=\"2\" connecttimeoutseconds=\"20\" win32dns=\"False\">"
                + "<dialback enabled=\"True\" secret=\"" + domain + " secret\" /></gateway>\n<packetvalidation ");
    }

    /// <summary>Writes the DNS file beside this program, pointing each domain at its S2S port on 127.0.0.1.</summary>
    public static void PointAt(string[] domains, int[] s2sPorts)
    {
        string file = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "DrareTroDns.xml"), records = "";
        for (int i = 0; i < domains.Length; i++)
            records += "<srv name=\"_xmpp-server._tcp." + domains[i] + "\" target=\"127.0.0.1\" port=\"" + s2sPorts[i] + "\" priority=\"0\" weight=\"0\" ttl=\"60\" />";
        File.WriteAllText(file, "<dns>" + records + "</dns>");
        FileDns.DnsFile = file;
    }
}
