/*
 * Internal subclass of OpenStreamAsyncState that adds no members, so it holds exactly the base
 * state.
 */
namespace Raldatro.DrareTro.Core
{
	using System.Net.Sockets;
	using Base;
    using Core.Stream;

	class StreamFeatureAsyncState : OpenStreamAsyncState
	{
		public StreamFeatureAsyncState()
		{
		}
	}
}
