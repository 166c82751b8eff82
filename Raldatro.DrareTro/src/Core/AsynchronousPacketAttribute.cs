using System;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Indicates that the client will take the specified action when encountering
	/// a packet that matches a given inbound packet.  The entire packet will be provided
	/// to the user object, intact for them to handle it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
	public class AsynchronousPacketAttribute : Attribute
	{
		private Type _parentPacketType;

		public AsynchronousPacketAttribute(Type parentPacket)
		{
			this._parentPacketType = parentPacket;
		}

		internal Type ParentPacketType
		{
			get
			{
				return this._parentPacketType;
			}
			set
			{
				this._parentPacketType = value;
			}
		}
	}
}
