using System;
using Raldatro;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	/// <summary>
	/// The exception that is thrown when an affiliation is too low and there's an attempt
	/// to perform a job above its affiliation level.
	/// </summary>
	[Serializable]
	public class InsufficientAffiliationException : ApplicationException, ISerializable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InsufficientAffiliationException">InsufficientAffiliationException</see> class.
		/// </summary>
		public InsufficientAffiliationException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InsufficientAffiliationException">InsufficientAffiliationException</see> class with a specified description.
		/// </summary>
		/// <param name="description"></param>
		public InsufficientAffiliationException(string description) : base(description)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InsufficientAffiliationException">InsufficientAffiliationException</see> class with a specified description and inner exception.
		/// </summary>
		/// <param name="description"></param>
		/// <param name="ex"></param>
		public InsufficientAffiliationException(string description, Exception ex) : base(description, ex)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InsufficientAffiliationException">InsufficientAffiliationException</see> class with serialized data.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected InsufficientAffiliationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InsufficientAffiliationException">InsufficientAffiliationException</see> class.
		/// </summary>
		/// <param name="affectedAffiliate">The JID of the entity that does not have a high enough affiliation.</param>
		/// <param name="rm">The <see cref="Room">Room</see> entity whose configuration (and therefore JID) that does not allow the affiliation of the indicated entity.</param>
		public InsufficientAffiliationException(JabberID affectedAffiliate, Room rm) : base(string.Format("'{0}' does not have a high enough affiliation to join the '{1}' room.", affectedAffiliate.BareJID, rm.JID))
		{
		}
	}

	/// <summary>
	/// The exception that is thrown when a password is specified and it's invalid.
	/// </summary>
	[Serializable]
	public class InvalidPasswordException : ApplicationException, ISerializable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidPasswordException">InvalidPasswordException</see> class.
		/// </summary>
		public InvalidPasswordException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidPasswordException">InvalidPasswordException</see> class with a specified description.
		/// </summary>
		/// <param name="description"></param>
		public InvalidPasswordException(string description) : base(description)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidPasswordException">InvalidPasswordException</see> class with a specified description and inner exception.
		/// </summary>
		/// <param name="description"></param>
		/// <param name="ex"></param>
		public InvalidPasswordException(string description, Exception ex) : base(description, ex)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidPasswordException">InvalidPasswordException</see> class with serialized data.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected InvalidPasswordException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidPasswordException">InvalidPasswordException</see> class.
		/// </summary>
		/// <param name="roomJID">The JID of the room that the password was specified for.</param>
		public InvalidPasswordException(JabberID roomJID) : base(string.Format("Invalid password. Unable to join room '{0}'.", roomJID))
		{
		}
	}

	/// <summary>
	/// The exception that is thrown if the specified request cannot be completed because the nick name indicated is already in use.
	/// </summary>
	[Serializable]
	public class NickNameExistsException : ApplicationException, ISerializable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NickNameExistsException">NickNameExistsException</see> class with a specified description.
		/// </summary>
		/// <param name="description"></param>
		public NickNameExistsException(string description) : base(description)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NickNameExistsException">NickNameExistsException</see> class with a specified description and inner exception.
		/// </summary>
		/// <param name="description"></param>
		/// <param name="ex"></param>
		public NickNameExistsException(string description, Exception ex) : base(description, ex)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NickNameExistsException">NickNameExistsException</see> class with serialized data.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected NickNameExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NickNameExistsException">NickNameExistsException</see> class.
		/// </summary>
		public NickNameExistsException() : base("The nick name you requested is already in use.")
		{
		}
	}

	/// <summary>
	/// The exeption that is thrown if there is an attempt to join a room that has already reached the maximum number of occupants.
	/// </summary>
	[Serializable]
	public class MaxOccupantsReachedException : ApplicationException, ISerializable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MaxOccupantsReachedException">MaxOccupantsReachedException</see> class with a specified description.
		/// </summary>
		/// <param name="description"></param>
		public MaxOccupantsReachedException(string description) : base(description)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MaxOccupantsReachedException">MaxOccupantsReachedException</see> class with a specified description and inner exception.
		/// </summary>
		/// <param name="description"></param>
		/// <param name="ex"></param>
		public MaxOccupantsReachedException(string description, Exception ex) : base(description, ex)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MaxOccupantsReachedException">MaxOccupantsReachedException</see> class with serialized data.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected MaxOccupantsReachedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MaxOccupantsReachedException">MaxOccupantsReachedException</see> class.
		/// </summary>
		public MaxOccupantsReachedException() : base("The maximum number of occupants for this room has been reached.")
		{
		}
	}
}
