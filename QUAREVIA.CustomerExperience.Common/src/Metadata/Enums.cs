namespace QUAREVIA.CustomerExperience.Common.Metadata
{
	public enum AccountSystem
	{
		/// <summary>
		/// Returned when -AccountSystem is given but its value names no member.
		/// </summary>
		Unknown,
		CQGIC,
		QUAREVIAPro
	}

	public enum BinaryDataUploadMode
	{
		Storage,
		/// <summary>
		/// Used only for files up to the configured threshold; larger files go to storage.
		/// </summary>
		Fts
	}
}
