namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// The ID of an item not yet saved on the server.
	/// </summary>
	public static class NewOrUpdatedPackets
	{
		public const int NEW_ITEM = -1;
	}
}
