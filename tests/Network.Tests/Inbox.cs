using System;
using System.Collections.Concurrent;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;

/// <summary>The packets of the given types that a session receives, in order.</summary>
public class Inbox
{
    readonly BlockingCollection<Packet> _received = new BlockingCollection<Packet>();

    public Inbox(Session session, params Type[] types)
    {
        foreach (Type type in types)
            session.AddHandler(null, type, p => _received.Add(p), true);
    }

    public T Next<T>(Func<T, bool> match) where T : Packet
    {
        Packet p;
        while (_received.TryTake(out p, 15000))
            if (p is T && match((T)p)) return (T)p;
        throw new System.TimeoutException("No " + typeof(T).Name + " arrived.");
    }
}
