using System;

/// <summary>
/// Starts a second server behind the checks, as the service starts it, for the server-to-server tests:
/// S2SPeer.exe clientPort s2sPort database domain otherDomain otherS2sPort; it runs until its standard input closes.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        int port = int.Parse(args[0]), s2sPort = int.Parse(args[1]);
        S2SConfig.PointAt(new[] { args[4] }, new[] { int.Parse(args[5]) });
        using (new TestServer(port, args[2], "Core", xml => S2SConfig.Edit(xml, args[3], s2sPort)))
        {
            Console.WriteLine("started");
            Console.In.ReadToEnd();
        }
        return 0;
    }
}
