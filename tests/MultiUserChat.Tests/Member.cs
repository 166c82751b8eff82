using System;
using System.Collections.Generic;
using System.Threading;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Presence;

/// <summary>A user registered, logged in and available with 004's client Session, keeping every packet the server sends it.</summary>
sealed class Member : IDisposable
{
    static int _count;
    readonly List<Packet> _received = new List<Packet>();
    public readonly Session Session;
    public readonly string Name;

    public Member(TestServer server, string prefix)
    {
        Name = prefix + DateTime.Now.Ticks % 100000000 + Interlocked.Increment(ref _count);
        server.Register(Name, "secret");
        Session = server.Login(Name, "secret");
        Session.AddHandler(null, typeof(Packet), Keep, null, true, false);
        // Initial presence, as a client sends it; the server echoes it once the user is available.
        Session.SendAndForget(new AvailableRequest());
        Next<AvailableRequest>(p => p.From.Equals(Jid));
    }

    public JabberID Jid { get { return Session.ClientJID; } }

    void Keep(Packet p)
    {
        lock (_received) { _received.Add(p); Monitor.PulseAll(_received); }
    }

    /// <summary>Takes the first packet of type T received (or still to come within the wait) that matches.</summary>
    public T Next<T>(Func<T, bool> match = null, int ms = 10000) where T : Packet
    {
        DateTime end = DateTime.Now.AddMilliseconds(ms);
        lock (_received)
            while (true)
            {
                foreach (Packet p in _received)
                    if (p is T && (match == null || match((T)p)))
                    {
                        _received.Remove(p);
                        return (T)p;
                    }
                TimeSpan left = end - DateTime.Now;
                if (left <= TimeSpan.Zero || !Monitor.Wait(_received, left)) return null;
            }
    }

    public Packet Send(Packet p) { return Session.Send(p); }

    public void SendAndForget(Packet p) { Session.SendAndForget(p); }

    public void Dispose() { Session.Dispose(); }
}
