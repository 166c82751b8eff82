// Stand-in for Office's shared type library (office.dll, Microsoft.Office.Core): the ribbon callback interfaces an add-in implements or receives.
namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonControl
    {
        string Id { get; }
    }

    public interface IRibbonUI
    {
        void Invalidate();
    }
}
