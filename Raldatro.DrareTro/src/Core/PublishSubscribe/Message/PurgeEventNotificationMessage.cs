using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.Message
{
	/// <summary>
	/// Distinguished from other publish-subscribe event notifications only by the "purge" custom
	/// node name; every constructor passes straight to NotificationMessageBase.
	/// </summary>
	public class PurgeEventNotificationMessage : NotificationMessageBase
	{
		#region Construction

		/// <summary>
		/// Instantiates a new <see cref="PurgeEventNotificationMessage"/> with default values.
		/// </summary>
		public PurgeEventNotificationMessage()
			: base()
		{ }

		/// <summary>
		/// Instantiates a new <see cref="PurgeEventNotificationMessage"/> and sets the associated node name for
		/// the message.
		/// </summary>
		/// <param name="nodeName">The node name associated with the event.</param>
		public PurgeEventNotificationMessage(string nodeName)
			: base(nodeName)
		{ }

		/// <summary>
		/// Instantiates a new message and sets the associated node name for the message as well as specifies the
		/// To property.
		/// </summary>
		/// <param name="toJID"></param>
		/// <param name="nodeName">The node name associated with the event.</param>
		public PurgeEventNotificationMessage(JabberID toJID, string nodeName)
			: base(toJID, nodeName)
		{ }

		#endregion

		#region Methods -- XML I/O

		/// <summary>
		/// Returns a new instance of this class.
		/// </summary>
		/// <returns>This method will never return null.</returns>
		public override Packet CreateInstance()
		{
			// Must return this exact type, since CustomNodeName is resolved on the created
			// instance.
			return new PurgeEventNotificationMessage();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets a custom node name associate with this message type.
		/// </summary>
		/// <remarks>You should override this method in derived <see cref="PurgeEventNotificationMessage"/>
		/// types defining custom node management extensions that define a specific node name per
		/// <see cref="MessageType"/>.</remarks>
		protected override string CustomNodeName
		{
			// Fixed element name for this event type; a derived type may override it with its own.
			get { return "purge"; }
		}

		#endregion
	}
}
