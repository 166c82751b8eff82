/*
 * Carries an IQ request and its response. Only code in this assembly can create one, but holders
 * can swap either packet through the public setters.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways
{
	public sealed class IQHandledEventArgs
	{
		private IQPacket _requestPacket;
		private IQPacket _responsePacket;

		internal IQHandledEventArgs(IQPacket request, IQPacket response)
		{
			_requestPacket = request;
			_responsePacket = response;
		}

		public IQPacket RequestPacket
		{
			get
			{
				return _requestPacket;
			}
			set
			{
				_requestPacket = value;
			}
		}

		public IQPacket ResponsePacket
		{
			get
			{
				return _responsePacket;
			}
			set
			{
				_responsePacket = value;
			}
		}
	}
}
