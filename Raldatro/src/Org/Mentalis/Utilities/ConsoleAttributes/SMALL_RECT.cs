/*
 * Stores four 16-bit rectangle edges, in Left, Top, Right, Bottom order.
 */
namespace Org.Mentalis.Utilities.ConsoleAttributes {
	internal struct SMALL_RECT {
		public short Left;
		public short Top;
		public short Right;
		public short Bottom;
    }
}
