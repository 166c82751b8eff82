using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using QUAREVIA.Options.OptionWindow.UI.Contract;

namespace QUAREVIA.Options.OptionWindow.UI
{
    internal sealed class OptionWindowContextMenuManager : IDisposable
    {
        private readonly ContextMenuStrip _menu = new ContextMenuStrip();

        public event EventHandler<ContextMenuCommandSelectedEventArgs> ContextMenuCommandSelected;

        internal ContextMenuStrip Menu => _menu;

        public void ShowMenu(Control owner, OptionWindowContextMenuData contextMenuData, Point position)
        {
            // Items are rebuilt on every show so that entries from earlier menus do not
            // accumulate.
            _menu.Items.Clear();
            foreach (var group in contextMenuData.ItemGroups)
            {
                // A separator is added only between groups. Nothing is added before the first
                // item.
                if (_menu.Items.Count > 0) _menu.Items.Add(new ToolStripSeparator());
                foreach (var itemData in group)
                {
                    var command = itemData.Command;
                    // Inserts a space wherever a lowercase letter is followed by an uppercase one.
                    // For example, "SaveColumnsAsDefault" becomes "Save Columns As Default".
                    var caption = Regex.Replace(command.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
                    // Each handler captures its own command together with the point where the menu
                    // was opened.
                    _menu.Items.Add(caption, null, (s, e) =>
                        ContextMenuCommandSelected?.Invoke(this, new ContextMenuCommandSelectedEventArgs(command, position)));
                }
            }
            _menu.Show(owner, position);
        }

        public void Dispose()
        {
            _menu.Dispose();
        }
    }
}
