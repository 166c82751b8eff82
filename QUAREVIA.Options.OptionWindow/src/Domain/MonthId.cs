/*
 * Typed entity identifier for a month, built empty, from a bit archive or from another EntityId.
 */
using QUAREVIA.Framework.Domain.DataContract;

namespace QUAREVIA.Options.OptionWindow.Domain
{
	public sealed class MonthId : EntityId
	{

		public MonthId() { }

		public MonthId(IBitReader archive)
			: base(archive)
		{ }

		public MonthId(EntityId monthId) : base(monthId) { }
	}
}
