// Stand-in for DevExpress skin registration (DevExpress.Skins.SkinManager, DevExpress.LookAndFeel.UserLookAndFeel).
namespace DevExpress.Skins
{
	public sealed class SkinManager
	{
	}
}

namespace DevExpress.LookAndFeel
{
	public sealed class UserLookAndFeel
	{
	}
}
