using System;

namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Defines an attribute that can be attached to PacketExtension
	/// derived classes which determine enabled the derived 
	/// packet extension for Asynchronous mode for different
	/// packet types.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class AsynchronousPacketExtensionAttribute : Attribute
	{
		/// <summary>
		/// Read-only after construction; each flag gates asynchronous use for one packet kind.
		/// </summary>
		private bool _enabledForIQ;
		private bool _enabledForMessage;
		private bool _enabledForPresence;


		/// <summary>
		/// Constructs an instance of the AsynchronousPacketExtensionAttribute.
		/// </summary>
		/// <param name="enableForIQ">True to enable for IQs in Async, false to disable processing for IQs.</param>
		/// <param name="enableForMessage">True to enable for messages in Async, false to disable processing for messages.</param>
		/// <param name="enableForPresence">True to enable for Presence in Async, false to disable processing for Presence.</param>
		public AsynchronousPacketExtensionAttribute(bool enableForIQ, bool enableForMessage, bool enableForPresence)
		{
			// Each flag is set on its own, so an extension can be enabled for any mix of IQ,
			// message and presence.
			this._enabledForIQ = enableForIQ;
			this._enabledForMessage = enableForMessage;
			this._enabledForPresence = enableForPresence;
		}


		/// <summary>
		/// Gets a boolean value that indicates whether the packet
		/// extension should be enabled and used in Async mode for
		/// processing of IQs.
		/// </summary>
		public bool EnabledForIQ
		{
			get { return _enabledForIQ; }
		}


		/// <summary>
		/// Gets a boolean value that indicates whether the packet
		/// extension should be enabled and used in Async mode for
		/// processing of messages.
		/// </summary>
		public bool EnabledForMessage
		{
			get { return _enabledForMessage; }
		}


		/// <summary>
		/// Gets a boolean value that indicates whether the packet
		/// extension should be enabled and used in Async mode for
		/// processing of Presence.
		/// </summary>
		public bool EnabledForPresence
		{
			get { return _enabledForPresence; }
		}
	}
}
