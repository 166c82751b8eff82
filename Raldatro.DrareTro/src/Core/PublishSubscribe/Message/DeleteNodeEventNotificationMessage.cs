/*
 * Represents a pubsub event notification that announces a node deletion; the base class does the
 * work, and this class supplies only its element name through CustomNodeName.
 */
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.Message
{
	/// <summary>
	/// Summary description for DeleteNodeEventNotificationMessage.
	/// </summary>
	public class DeleteNodeEventNotificationMessage : NotificationMessageBase
	{
		public DeleteNodeEventNotificationMessage()
		{
		}
		public DeleteNodeEventNotificationMessage(string nodeName) : base(nodeName)
		{
		}
		public DeleteNodeEventNotificationMessage(JabberID toJID, string nodeName) : base(toJID, nodeName)
		{
		}
	
		public override Raldatro.DrareTro.Base.Packet CreateInstance()
		{
			return new DeleteNodeEventNotificationMessage();
		}

		/// <summary>
		/// Supplies delete as the custom element name used by the base class.
		/// </summary>
		protected override string CustomNodeName 
		{
			get 
			{
				return "delete";
			}
		}

	}
}
