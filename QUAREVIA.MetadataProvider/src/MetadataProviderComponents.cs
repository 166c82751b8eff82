/*
 * Holds the IMS data access and ini file dependencies that MetadataProvider reads, rejecting null
 * for either one when constructed.
 */
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Service.IniFileContract;
using QUAREVIA.Market.Client.ImsConnection;

namespace QUAREVIA.MetadataProvider
{
	internal class MetadataProviderComponents
	{
		public readonly IImsDataAccess ImsDataAccess;
		public readonly IIniFile IniFile;

		public MetadataProviderComponents(IImsDataAccess imsDataAccess, IIniFile iniFile)
		{
			ImsDataAccess = imsDataAccess.EnsureArgumentNotNull("imsDataAccess");
			IniFile = iniFile.EnsureArgumentNotNull("iniFile");
		}
	}
}
