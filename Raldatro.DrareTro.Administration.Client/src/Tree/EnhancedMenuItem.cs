using System;
using System.Windows.Forms;

namespace Raldatro.DrareTro.Administration.Client.Tree
{
	/// <summary>
	/// Adds a <code>ToolStripButton</code> for use in a UI context menu
	/// </summary>
	public class EnhancedMenuItem: ToolStripButton
	{
		/// <summary>
		/// Default Constructor
		/// </summary>
		public EnhancedMenuItem(): this( string.Empty )
		{ }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="text">
		/// The menu item's text
		/// </param>
		public EnhancedMenuItem( string text ): this( text, true )
		{ }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="text">
		/// The menu item's text
		/// </param>
		/// <param name="enable">
		/// Flag indicating if the menu item will be enabled or not
		/// </param>
		public EnhancedMenuItem( string text, bool enable ): this( text, null, enable )
		{ }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="text">
		/// The menu item's text
		/// </param>
		/// <param name="onClick">
		/// An event handler that will be called when the menu item is clicked
		/// </param>
		public EnhancedMenuItem( string text, EventHandler onClick ): this( text, onClick, true )
		{ }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="text">
		/// The menu item's text
		/// </param>
		/// <param name="onClick">
		/// An event handler that will be called when the menu item is clicked
		/// </param>
		/// <param name="enable">
		/// Flag indicating if the menu item will be enabled or not
		/// </param>
		public EnhancedMenuItem( string text, EventHandler onClick, bool enable ): base( text, null, onClick )
		{
			// Every shorter constructor ends up here, so this is the only place the enabled state
			// is set; callers that omit it get true. The ToolStripButton constructor takes no
			// enabled flag, so it is applied after the base call, which has already set the text,
			// no image and the click handler.
			this.Enabled = enable;
		}
	}//class EnhancedMenuItem
}//namespace Raldatro.DrareTro.Administration.Client.Tree
