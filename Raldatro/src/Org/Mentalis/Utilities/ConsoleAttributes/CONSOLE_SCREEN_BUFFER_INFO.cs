/*
 * Holds a screen buffer's size, cursor position, attribute bits, window rectangle and maximum
 * window size.
 */
namespace Org.Mentalis.Utilities.ConsoleAttributes {
	internal struct CONSOLE_SCREEN_BUFFER_INFO {
		public COORD     dwSize;
		public COORD     dwCursorPosition;
		public short     wAttributes;
		public SMALL_RECT srWindow;
		public COORD     dwMaximumWindowSize;
    }
}
