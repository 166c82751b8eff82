using Raldatro.DrareTro.Core.IQ.Disco;

namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// The commands an administration component allows the signed-in account: the features its
	/// discovery information advertises.
	/// </summary>
	public class AdministrativePolicyPermissions
	{
		private readonly DiscoveryInfoResponse _componentInfo;

		public AdministrativePolicyPermissions(DiscoveryInfoResponse componentInfo)
		{
			_componentInfo = componentInfo;
		}

		public bool AllowCommand(string command)
		{
			return _componentInfo != null && _componentInfo.Features.Contains(command);
		}
	}
}
