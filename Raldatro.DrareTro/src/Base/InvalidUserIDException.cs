using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Exception used when a passe JabberID does not comply the the specifications
	/// outlined in session 3.1 of RFC 3920.
	/// </summary>
    [Serializable]
    public class InvalidUserIDException : Exception
    {

        public InvalidUserIDException() : base()
        {
        }

        /// <summary>
        /// Set up and return a new instance of <see cref="InvalidUserIDException"/>
        /// </summary>
        /// <param name="BadUserID">
        /// A <see cref="System.String"/> representing the invalid user ID.
        /// </param>
        public InvalidUserIDException(
			string BadUserID) : base( BadUserID)
        {
        }

        /// <summary>
        /// Required so the serializable exception can be rebuilt across serialization boundaries.
        /// </summary>
        protected InvalidUserIDException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        public InvalidUserIDException( string description, 
			Exception innerExeception) : base( description, innerExeception)
        {
        }
    }
}
