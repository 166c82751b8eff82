/*
 * Pairs two 16-bit values, x then y, used as sizes and positions.
 */
namespace Org.Mentalis.Utilities.ConsoleAttributes {
	internal struct COORD {
		public short x;
		public short y;
    }
}
