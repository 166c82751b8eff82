using Raldatro.DrareTro.Core.IQ.Disco;

namespace Raldatro.DrareTro.Administration
{
    /// <summary>
    /// Registers the new discovery categories required by the admin console DrareTro modules.
    /// </summary>
    public class AdministrativeDiscoCategories : RegisteredDiscoCategories
    {
    }
}
