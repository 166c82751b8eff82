using System.IO;
using System.Threading;

/// <summary>
/// Waits after a server stops until its packet-processing threads (RaldatroThreadPool) have ended: a client's logout
/// still being handled would otherwise meet the test run's unload in the middle of a database call and hang it.
/// </summary>
static class ServerThreads
{
    public static void WaitUntilEnded()
    {
        for (int i = 0; i < 100 && Count() > 0; i++) Thread.Sleep(100);
    }

    static int Count()
    {
        int count = 0;
        foreach (string task in Directory.GetDirectories("/proc/self/task"))
            try { if (File.ReadAllText(task + "/comm").StartsWith("RaldatroThreadP")) count++; }
            catch (IOException) { }
        return count;
    }
}
