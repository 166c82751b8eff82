/*
 * Exception whose listener-ID constructor carries a fixed message saying the listener already has
 * a ListenerID and cannot be given another. Every constructor only forwards its arguments to the
 * XMPPSocketListenerException base.
 */
using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Base
{
    [Serializable]
    public class ListenerIDCannotBeReassignedException : XMPPSocketListenerException, ISerializable
    {
        #region Constructors

        public ListenerIDCannotBeReassignedException()
        {
        }

        [System.Diagnostics.DebuggerStepThrough]
        public ListenerIDCannotBeReassignedException(long listenerID) : base(listenerID, "The listener is already assigned a ListenerID.  It cannot be assigned a new one.")
        {
        }

        public ListenerIDCannotBeReassignedException(string description) : base(description)
        {
        }

        /// <summary>
        /// Deserialization constructor; it restores nothing itself and leaves all state to the
        /// base.
        /// </summary>
        protected ListenerIDCannotBeReassignedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public ListenerIDCannotBeReassignedException(string description, Exception innerExeception) : base(description, innerExeception)
        {
        }
        #endregion
    }

}
