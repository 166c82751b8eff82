using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.IQ.Bytestreams;

namespace Raldatro.DrareTro.Core.Bytestreams
{
  /// <summary>
  /// For creating new types of Bytestream transfer methods.
  /// </summary>
  public abstract class BytestreamProvider : IComparable<BytestreamProvider>
  {
    // The textual Bytestream namespace identifier.
    private string _namespace;

    // The priority associated with this transfer method.
    private int _priority;

    /// <summary>
    /// Called to initiate a Bytestream asynchronously.
    /// </summary>
    public abstract void InitiateBytestreamAsync(OpenBytestreamAsyncResult internalAr, StreamInitiationResponse response);

    // Called to receive a Bytestream asynchronously.
    public abstract void ReceiveBytestreamAsync(OpenBytestreamAsyncResult internalAr, StreamInitiationRequest request);

    /// <summary>
    /// Opens the bytestream to the given peer once it accepted this method.
    /// </summary>
    public abstract void InitiateBytestreamAsync(JabberID to, OpenBytestreamAsyncResult internalAr);

    /// <summary>
    /// Prepares the provider to accept streams opened by peers on the session.
    /// </summary>
    public abstract bool Initialize(Session session);

    public abstract Bytestream OpenStream(string streamId, Session session, JabberID to);

    public virtual void EndOpenStream(IAsyncResult result)
    {
      if (!result.IsCompleted)
        result.AsyncWaitHandle.WaitOne();
    }

    /// <summary>
    /// Namespace has a protected setter, so only the constructor or a derived class sets it.
    /// </summary>
    protected BytestreamProvider(string ns, int priority)
    {
      Namespace = ns;
      Priority = priority;
    }

    /// <summary>
    /// Ordering is by priority alone, so two providers with equal priority compare as 0 whatever
    /// their namespaces.
    /// </summary>
    public int CompareTo(BytestreamProvider other)
    {
      if (other == null)
        throw new ArgumentNullException("other");

      return _priority.CompareTo(other._priority);
    }

    /// <summary>
    /// Exact, case-sensitive string match against each option value; a null list throws.
    /// </summary>
    public bool ContainedIn(ListSingleField list)
    {
      foreach (ListOption o in list.Options)
      {
        if (o.Value == Namespace)
          return true;
      }
      return false;
    }

    public string Namespace
    {
      get { return _namespace; }
      protected set { _namespace = value; }
    }

    public int Priority
    {
      get { return _priority; }
      set { _priority = value; }
    }
  }
}
