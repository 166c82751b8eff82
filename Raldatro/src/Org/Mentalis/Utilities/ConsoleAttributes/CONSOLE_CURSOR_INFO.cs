namespace Org.Mentalis.Utilities.ConsoleAttributes {
	/// <summary>
	///	Contains information about the console's cursor.
	/// </summary>
	internal struct CONSOLE_CURSOR_INFO {
		/// <summary>
		///	The size of the cursor, in percent. The value must be between 1 and 100.
		///	The cursor is drawn as a horizontal line in the character cell.
		///	<seealso href="http://msdn.microsoft.com/library/enus/win32/win32/console_cursor_info_str.asp"></seealso>
		/// </summary>
		public int  dwSize;

		/// <summary>
		///	The visibility of the cursor.
		///	If the cursor is visible, this member is true.
		///	<seealso href="http://msdn.microsoft.com/library/enus/win32/win32/console_cursor_info_str.asp"></seealso>
		/// </summary>
		public int  bVisible;
    }
}
