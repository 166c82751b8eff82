/*
 * Immutable pair of flags telling whether stepping to the next month or to the previous month is
 * allowed.
 */
namespace QUAREVIA.Options.OptionWindow.Domain
{
	public sealed class MonthSelectabilityData
	{

		public MonthSelectabilityData(bool nextMonthSelectable, bool previousMonthSelectable)
		{
			NextMonthSelectable = nextMonthSelectable;
			PreviousMonthSelectable = previousMonthSelectable;
		}

		public bool NextMonthSelectable { get; private set; }

		public bool PreviousMonthSelectable { get; private set; }
	}
}
