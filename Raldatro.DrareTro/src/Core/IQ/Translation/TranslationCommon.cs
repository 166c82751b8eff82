namespace Raldatro.DrareTro.Core.IQ.Translation
{
	/// <summary>
	/// This is a const alias, so its value is compiled into every caller.
	/// </summary>
	public static class TranslationCommon
	{
		public const string ItemsNamespace = RegisteredJabberNamespaces.LanguageTranslationItems;
	}
}
