using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Register;

/// <summary>
/// Starts the server behind the checks the way 035's service starts it (<c>DrareTro_Service.OnStart</c>), from a copy
/// of the shipped Configuration.xml (linked as Shipped\Configuration.xml) with this test project's own client port and
/// database, and stops it with <c>OnStop</c>.
/// </summary>
public sealed class TestServer : IDisposable
{
    class Service : DrareTroServer.DrareTro_Service
    {
        public void Begin() { OnStart(new string[0]); }
        public void End() { OnStop(); }
    }

    static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
    Service _service = new Service();
    BehindTheChecks _checks;
    public readonly int Port;

    public TestServer(int port, string database = "draretro", string edition = "Core", Func<string, string> edit = null)
    {
        _checks = BehindTheChecks.Pass(edition);
        Port = port;
        try
        {
            CreateDatabase(database);
            WriteConfiguration(port, database, edit);
            // The service logs why a start failed to its event log; keep it beside the test.
            if (Directory.Exists(Path.Combine(Dir, "eventlog"))) Directory.Delete(Path.Combine(Dir, "eventlog"), true);
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Dir, "eventlog"));
            _service.Begin();
            for (int i = 0; !Accepts(port); i++)
            {
                if (i == 100) throw new System.TimeoutException("The server does not accept on port " + port + ".");
                Thread.Sleep(100);
            }
        }
        catch (Exception e)
        {
            Dispose();
            string log = Path.Combine(Dir, "eventlog");
            throw new InvalidOperationException(string.Join("\n", Directory.Exists(log)
                ? Directory.GetFiles(log, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText) : new string[0]), e);
        }
    }

    /// <summary>Writes Configuration.xml beside the service from the shipped one, with the given port and database.</summary>
    public static void WriteConfiguration(int port, string database = "draretro", Func<string, string> edit = null)
    {
        string xml = File.ReadAllText(Path.Combine(Dir, "Shipped", "Configuration.xml"));
        xml = xml.Replace("port=\"5222\"", "port=\"" + port + "\"").Replace("Database=draretro;", "Database=" + database + ";");
        File.WriteAllText(Path.Combine(Dir, "Configuration.xml"), edit == null ? xml : edit(xml));
    }

    /// <summary>Creates the database anew from the shipped scripts, once a process (the shared one is made by .ci/run).</summary>
    public static void CreateDatabase(string database)
    {
        if (database == "draretro" || Created.Contains(database)) return;
        string root = Dir;
        while (!File.Exists(Path.Combine(root, "DrareTro.sln"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
        string scripts = Path.Combine(root, "Raldatro.DrareTro.Server.Utilities", "Database", "MYSQL", "Create Scripts");
        Mysql(null, "DROP DATABASE IF EXISTS " + database + "; CREATE DATABASE " + database
            + "; GRANT ALL PRIVILEGES ON " + database + ".* TO 'draretro'@'localhost';");
        foreach (string f in new[] { "Draretro Server MySQL 50", "MUC Draretro Server MySQL 50", "PubSub Draretro Server MySQL 50", "Archive DrareTro Server MySQL 50" })
            foreach (string step in new[] { " Database Creation.sql", " Stored Procedures.sql" })
                Mysql(database, File.ReadAllText(Path.Combine(scripts, f + step)));
        Created.Add(database);
    }

    static readonly System.Collections.Generic.HashSet<string> Created = new System.Collections.Generic.HashSet<string>();

    static void Mysql(string database, string input)
    {
        var p = Process.Start(new ProcessStartInfo("mysql", database == null ? "" : "-D " + database)
        { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true });
        p.StandardInput.Write(input);
        p.StandardInput.Close();
        string error = p.StandardError.ReadToEnd();
        p.WaitForExit();
        if (p.ExitCode != 0) throw new InvalidOperationException("mysql: " + error);
    }

    /// <summary>Registers a user in-band (XEP-0077) on a stream of its own, as a new user does; an error answer throws its exception.</summary>
    public Packet Register(string user, string password)
    {
        using (var session = new Session(Options(Port)))
        {
            session.OpenStreamSynchronous();
            return session.EndSend(session.BeginSend(new RegisterRequest(new JabberID("localhost"), user, password, null)));
        }
    }

    /// <summary>Logs a user in with the client Session (SASL, resource binding, session).</summary>
    public Session Login(string user, string password, string resource = "test")
    {
        return Session.Login(user, password, resource, false, Options(Port));
    }

    /// <summary>Options for a client of the server on this machine: the address, not a name, so nothing is looked up in DNS.</summary>
    public static ConnectionOptions Options(int port, string domain = "localhost")
    {
        return new ConnectionOptions("127.0.0.1", domain) { Port = port };
    }

    public static bool Accepts(int port)
    {
        try { using (new TcpClient("127.0.0.1", port)) return true; }
        catch (SocketException) { return false; }
    }

    /// <summary>
    /// Stops the server and waits until the packet-processing threads have ended: a logout still being handled would
    /// otherwise meet the test run's unload in the middle of a database call and hang it.
    /// </summary>
    public void Dispose()
    {
        _service.End();
        for (int i = 0; i < 100 && PoolThreads() > 0; i++) Thread.Sleep(100);
        _checks.Dispose();
    }

    /// <summary>The packet-processing threads (servers' and clients') of this process, by the names the OS holds for them.</summary>
    public static int PoolThreads()
    {
        int count = 0;
        foreach (string task in Directory.GetDirectories("/proc/self/task"))
            try { if (File.ReadAllText(task + "/comm").StartsWith("RaldatroThreadP")) count++; }
            catch (IOException) { } // that thread ended meanwhile
        return count;
    }
}
