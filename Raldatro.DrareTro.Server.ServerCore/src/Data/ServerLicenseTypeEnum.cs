/*
 * Numeric codes for the server license kinds; UNKNOWN is the zero default.
 */
namespace Raldatro.DrareTro.Server.ServerCore.Data
{
	public enum ServerLicenseTypeEnum
	{
		SERVER_CAL = 101,
		BASE_SERVER = 102,
		ENTERPRISE_SERVER = 103,
		BASE_UNLIMITED_SERVER = 104,
		ENTERPRISE_UNLIMITED_SERVER = 105,
		DEVELOPER = 106,
		UNKNOWN = 0
	}
}
