/*
 * Bundles a packet handler with its delegate and state, read once at construction, so later
 * reassignments on the handler aren't seen here.
 */
using System;

namespace Raldatro.DrareTro.Base
{
    public class CallDelegateState
    {
        public PacketFactory.PacketReceivedDelegate Delegate;
        public PacketHandlerInstance Instance;
        public Object State;

        public CallDelegateState(PacketHandlerInstance instance)
      {
        this.Instance = instance;
        this.Delegate = instance.Delegate;
        this.State = instance.State;
      }
    }
}
