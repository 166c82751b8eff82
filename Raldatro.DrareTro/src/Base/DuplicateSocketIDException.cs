/*
 * Exception for a socket ID that is already present in a collection. It builds on
 * XMPPSocketException and has the usual description, inner-exception and serialization
 * constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Base
{
    [Serializable]
    public class DuplicateSocketIDException : XMPPSocketException
    {
        public DuplicateSocketIDException()
            : base()
        {
        }

        #region XML body

        /// <summary>
        /// Builds the message from the ID: socket ID 42 gives "The SocketID 42 already exists in
        /// this collection."
        /// </summary>
        public DuplicateSocketIDException( Int64 socketID) : base( socketID, 
			string.Format( "The SocketID {0} already exists in this collection.", socketID))
        {
        }

        public DuplicateSocketIDException(  string description) : base(description)
        {
        }


        protected DuplicateSocketIDException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }


        public DuplicateSocketIDException( string description,
			Exception innerExeception) : base( description, innerExeception)
        {
        }

        #endregion
    }
}
