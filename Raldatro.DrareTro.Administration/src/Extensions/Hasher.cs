namespace Raldatro.DrareTro.Extensions.Core
{
	/// <summary>
	/// Combines hash codes of the parts of a composite value.
	/// </summary>
	public static class Hasher
	{
		public static int Add(object value, int hash)
		{
			return unchecked(hash * 31 + (value == null ? 0 : value.GetHashCode()));
		}
	}
}
