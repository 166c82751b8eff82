/*
 * Shows a strike price as a table cell that carries no coloring and never waits on data, and lets
 * such cells be sorted by strike.
 */
using QUAREVIA.Options.OptionWindow.Controller.Contract;
using QUAREVIA.Options.OptionWindow.Domain;
using System;
using System.Drawing;

namespace QUAREVIA.Options.OptionWindow.Controller
{
    internal sealed class OptionWindowStrikeCell : IOptionWindowCell, IComparable, IComparable<OptionWindowStrikeCell>
    {
        private readonly StrikeSpecification _value;

        public OptionWindowStrikeCell(StrikeSpecification value)
        {
            _value = value;
            HasNewData = true;
        }

        #region IOptionWindowCell members

        public string Text
        {
            get { return _value.FormattedStrike; }
        }

        public Color BackgroundColor
        {
            get { return Color.Empty; }
        }

        public Color ForegroundColor
        {
            get { return Color.Empty; }
        }

        public bool IsDataRequestInProgress
        {
            get { return false; }
        }

        public bool HasNewData { get; set; }

        #endregion

        #region IComparable members

        /// <summary>
        /// Any argument that is not an OptionWindowStrikeCell becomes null through the as cast, so
        /// this cell compares as greater and 1 is returned.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo(obj as OptionWindowStrikeCell);
        }

        /// <summary>
        /// The same instance gives 0 without reading the strike; otherwise the order is that of the
        /// Strike values' own CompareTo, not the formatted text.
        /// </summary>
        public int CompareTo(OptionWindowStrikeCell other)
        {
            if (other == null)
            {
                return 1;
            }
            if (!ReferenceEquals(this, other))
            {
                return _value.Strike.CompareTo(other._value.Strike);
            }
            return 0;
        }

        #endregion

        public override string ToString()
        {
            return Text;
        }
    }
}
