// Stand-in for DevExpress skin registration (DevExpress.Skins.SkinManager, DevExpress.LookAndFeel.UserLookAndFeel).
namespace DevExpress.Skins
{
	public sealed class SkinManager
	{
		public static SkinManager Default { get; } = new SkinManager();
	}
}

namespace DevExpress.LookAndFeel
{
	public sealed class UserLookAndFeel
	{
		public static UserLookAndFeel Default { get; } = new UserLookAndFeel();
	}
}
