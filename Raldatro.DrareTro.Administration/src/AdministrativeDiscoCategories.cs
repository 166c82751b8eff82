using Raldatro.DrareTro.Core.IQ.Disco;

namespace Raldatro.DrareTro.Administration
{
    /// <summary>
    /// Registers the new discovery categories required by the admin console DrareTro modules.
    /// </summary>
    public class AdministrativeDiscoCategories : RegisteredDiscoCategories
    {
        public static readonly IdentityType Gateway_Administration = new IdentityType("gateway", "administration");
    }
}
