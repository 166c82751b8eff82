/*
 * Typed entity identifier for a strike, built empty, from an archive or by copy.
 */
using QUAREVIA.Framework.Domain.DataContract;

namespace QUAREVIA.Options.OptionWindow.Domain
{
	public sealed class StrikeId : EntityId
	{
		public StrikeId() { }

		public StrikeId(IBitReader archive)
			: base(archive)
		{ }
		public StrikeId(EntityId strikeId) : base(strikeId) { }
	}
}
