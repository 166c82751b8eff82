using System;

/// <summary>
/// Starts a second server behind the checks, as the service starts it, for the server-to-server tests:
/// S2SPeer.exe clientPort s2sPort database domain otherDomain otherS2sPort [nodialback]; it runs until its standard input
/// closes. With nodialback its S2S gateway has SASL instead of dialback.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        int port = int.Parse(args[0]), s2sPort = int.Parse(args[1]);
        S2SConfig.PointAt(new[] { args[4] }, new[] { int.Parse(args[5]) });
        using (new TestServer(port, args[2], "Core", xml =>
        {
            xml = S2SConfig.Edit(xml, args[3], s2sPort);
            return args.Length > 6 ? xml.Replace("<dialback enabled=\"True\"", "<sasl enabled=\"True\" /><dialback enabled=\"False\"") : xml;
        }))
        {
            Console.WriteLine("started");
            Console.In.ReadToEnd();
        }
        return 0;
    }
}
