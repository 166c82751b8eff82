/*
 * Shows a checkable, searchable list in a virtual-mode ListView. SetItems turns string sequences
 * into rows, pads them to the column count, sorts them by the name column and hands them to
 * filterItems. filterItems keeps the rows matching the trimmed search text in m_visibleItems, and
 * RetrieveVirtualItem serves clones of those rows by index. Clicks in the checkbox column, Space
 * and item activation flip Checked on the stored rows, then Refresh redraws them. Owner-draw
 * paints the checkboxes and the search-match highlights, and a NativeWindow hook raises item
 * tooltips to topmost.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace NordeTia
{
  public partial class SearchListView : UserControl
  {
    public SearchListView()
    {
      InitializeComponent();

      m_showItemToolTips = new ShowItemToolTips(m_listView);

      Load += onLoad;

      m_listView.DrawItem += onDrawItem;
      m_listView.DrawSubItem += onDrawSubItem;
      m_listView.MouseClick += onMouseClick;
      // ElementAtOrDefault yields null for an index past the visible list, so the ListView then
      // gets a null item instead of an exception.
      m_listView.RetrieveVirtualItem += (s, e) => e.Item = (ListViewItem)findItem(e.ItemIndex)?.Clone();
      m_listView.ItemActivate += (s, e) => toggleSelectedItemChecked();
      m_listView.KeyPress += onKeyPress;

      m_searchEdit.TextChanged += (s, e) => filterItems(m_searchEdit.Text.Trim());
      // Select All and Select None touch only the filtered rows, so checked rows hidden by the
      // search keep their state.
      m_btnSelectAll.Click += (s, e) => setItemsChecked(m_visibleItems, true);
      m_btnSelectNone.Click += (s, e) => setItemsChecked(m_visibleItems, false);
    }

    public void SetItems(IEnumerable<IEnumerable<string>> items)
    {
      var newItems = new List<SearchListViewItem>(items.Select(item => new SearchListViewItem(item.ToArray())));

      // The delta is measured against the current column count, so columns are only ever added,
      // never removed. Example: the checkbox and name columns plus rows of at most 3 strings (4
      // sub-items counting the empty first one) give a delta of 2 extra columns.
      var subItemCountDelta = newItems.Count == 0 ? 0 : newItems.Max(item => item.SubItems.Count - m_listView.Columns.Count);
      if (subItemCountDelta > 0)
      {
        m_listView.Columns.AddRange(Enumerable.Range(1, subItemCountDelta).Select(i => new ColumnHeader()).ToArray());
      }

      // Align sub-item count with the column count to avoid "Index was out of range" exceptions.
      foreach (var item in newItems)
      {
        var subItemsToAdd = m_listView.Columns.Count - item.SubItems.Count;
        if (subItemsToAdd > 0)
        {
          // A row with fewer strings gets empty sub-items, so every row has exactly one sub-item
          // per column.
          item.SubItems.AddRange(Enumerable.Repeat("", subItemsToAdd).ToArray());
        }
      }

      m_items = newItems;
      m_items.Sort(new ItemComparer(m_colName.Index));
      // Re-applies the current search so a new item set opens already filtered.
      filterItems(m_searchEdit.Text.Trim());
    }
    
    public void Clear()
    {
      m_items.Clear();
      m_visibleItems.Clear();
      // VirtualListSize must drop to 0 with the lists, or RetrieveVirtualItem would be asked for
      // indices that no longer exist.
      m_listView.VirtualListSize = 0;
    }

    public void UncheckAll()
    {
      setItemsChecked(m_items, false);
    }

    public IEnumerable<string> GetCheckedItemNames()
    {
      // The query is lazy, so it reads check states when enumerated and includes rows hidden by
      // the search.
      return m_items.Where(item => item.Checked).Select(item => item.SubItems[m_colName.Index].Text);
    }

    public void Validate(CancelEventArgs arg, ErrorProvider errorProvider, string errorText)
    {
      // An empty string means valid; errorText is returned only when no row at all is checked.
      ValidatingUtils.Validate(m_listView, arg, errorProvider,
        () => m_items.Any(item => item.Checked) ? "" : errorText);
    }

    private void filterItems(string text)
    {
      // Empty text keeps every row; otherwise a row stays if any sub-item contains the text,
      // ignoring case.
      m_visibleItems = new List<SearchListViewItem>(m_items.Where(item => string.IsNullOrEmpty(text) || item.HasText(text)));
      m_listView.VirtualListSize = m_visibleItems.Count;

      // Column 0 is skipped because its width is fixed in onLoad; the others fit their content.
      Array.ForEach(m_listView.Columns.OfType<ColumnHeader>().Skip(1).ToArray(), col => col.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent));
      m_listView.Refresh();
    }

    private SearchListViewItem findItem(int index)
    {
      return m_visibleItems.ElementAtOrDefault(index);
    }

    private void toggleSelectedItemChecked()
    {
      // MultiSelect is off, so at most one index is selected.
      var selectedItem = m_listView.SelectedIndices.Count > 0 ? findItem(m_listView.SelectedIndices[0]) : null;
      if (selectedItem != null)
      {
        selectedItem.Checked = !selectedItem.Checked;
        m_listView.Refresh();
      }
    }

    private void setItemsChecked(IEnumerable<SearchListViewItem> items, bool checkedState)
    {
      // Rows are changed, and the list redrawn, only when some row differs from the wanted state.
      var modifiedItems = items.Where(item => item.Checked != checkedState).ToArray();
      if (modifiedItems.Length > 0)
      {
        Array.ForEach(modifiedItems, item => item.Checked = checkedState);
        m_listView.Refresh();
      }
    }

    private void onLoad(object sender, EventArgs e)
    {
      // Sets the grey placeholder text of the search box; it needs a window handle, which exists
      // by Load.
      SendMessage(m_searchEdit.Handle, EM_SETCUEBANNER, 0, "Enter keyword");

      // Determine the size of the checkbox to set the column width
      using (var g = m_listView.CreateGraphics())
      {
        // Magic formula which seems match the checkbox rendering size
        var checkboxSize = CheckBoxRenderer.GetGlyphSize(g, CheckBoxState.CheckedNormal).Width;
        // Example: a 13-pixel glyph gives 13 + 2 * 4 = 21 pixels.
        m_colCheckBox.Width = checkboxSize + 2 * (checkboxSize / 3);
      }
    }

    private void onMouseClick(object sender, MouseEventArgs e)
    {
      // Only clicks whose x falls inside the first column's width toggle the selected row.
      if (e.X < m_colCheckBox.Width)
      {
        toggleSelectedItemChecked();
      }      
    }

    private void onKeyPress(object sender, KeyPressEventArgs e)
    {
      if (e.KeyChar == ' ')
      {
        toggleSelectedItemChecked();
      }
    }

    private void onDrawItem(object sender, DrawListViewItemEventArgs e)
    {
      // Override with a focus rectangle 
      if (m_listView.SelectedIndices.Count > 0 && m_listView.SelectedIndices[0] == e.Item.Index)
      {
        // Only the selected row gets a focus rectangle; cell contents come from onDrawSubItem.
        e.DrawFocusRectangle();
      }
    }

    private void onDrawSubItem(object sender, DrawListViewSubItemEventArgs e)
    {
      if (e.ColumnIndex == m_colCheckBox.Index)
      {
        // Determine the size of the checkbox to center it
        var checkboxSize = CheckBoxRenderer.GetGlyphSize(e.Graphics, CheckBoxState.CheckedNormal);
        // Centres the glyph; a 21x17 cell with a 13x13 glyph puts it 4 pixels right and 2 down.
        var position = new Point(
          e.Bounds.X + (e.Bounds.Width - checkboxSize.Width) / 2, 
          e.Bounds.Y + (e.Bounds.Height - checkboxSize.Height) / 2);
        var state = e.Item.Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
        CheckBoxRenderer.DrawCheckBox(e.Graphics, position, state);
        return;
      }

      var font = m_listView.Font;
      var text = e.SubItem.Text;
      var searchTerm = m_searchEdit.Text.Trim();
      // Searching again from start + 1 finds overlapping matches too.
      int nextEntry(int index) => text.IndexOf(searchTerm, index, StringComparison.OrdinalIgnoreCase);
      if (!string.IsNullOrEmpty(searchTerm))
      {
        var length = searchTerm.Length;
        // Iterate over the search term occurences within the sub-item text
        for (var start = nextEntry(0); start >= 0; start = nextEntry(start + 1))
        {
          // The term becomes the cell's own spelling of the match, so its width is measured in the
          // drawn case; it equals the old term ignoring case, so nextEntry still finds the same
          // matches.
          searchTerm = text.Substring(start, length);

          // Compute the padding since we're starting to draw from 0 and not the column edge
          var padSize = TextRenderer.MeasureText(text.Substring(0, start), font);
          var termSize = TextRenderer.MeasureText(searchTerm, font);
          // Magic formula which seems to match the drawn text
          var left = padSize.Width == 0 ? font.Height / 4 : padSize.Width - font.Height / 3;

          var rect = new Rectangle(
            e.Bounds.X + left,
            e.Bounds.Y,
            Math.Min(termSize.Width, e.Bounds.Width - left) - font.Height / 2,
            font.Height);
          e.Graphics.FillRectangle(m_highlight, rect);
        }        
      }
      
      // Text is drawn after the highlights so it stays on top of them.
      TextRenderer.DrawText(e.Graphics, text, font, e.Bounds, e.SubItem.ForeColor, TextFormatFlags.WordEllipsis);
    }

    /// <summary>
    /// Orders rows by one sub-item's text, ordinal and ignoring case.
    /// </summary>
    private class ItemComparer : IComparer<ListViewItem>
    {
      public ItemComparer(int subItemIndex)
      {
        _subItemIndex = subItemIndex;
      }

      public int Compare(ListViewItem lhs, ListViewItem rhs)
      {
        return string.Compare(lhs.SubItems[_subItemIndex].Text, rhs.SubItems[_subItemIndex].Text, StringComparison.OrdinalIgnoreCase);
      }

      private readonly int _subItemIndex;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NMHDR
    {
      public IntPtr hwndFrom;
      public IntPtr idFrom;
      public int code;
    }

    [Flags]
    private enum SetWindowPosFlags : uint
    {
      // ReSharper disable InconsistentNaming
      SWP_NOSIZE = 0x0001,
      SWP_NOMOVE = 0x0002,
      SWP_NOACTIVATE = 0x0010
      // ReSharper restore InconsistentNaming
    }

    private class SearchListViewItem : ListViewItem
    {
      public SearchListViewItem()
      {
      }

      public SearchListViewItem(string[] subitems) : base("")
      {
        SubItems.AddRange(subitems);
      }

      public bool HasText(string text)
      {
        return SubItems.OfType<ListViewSubItem>().Any(subitem => subitem.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
      }
    }

    private class ShowItemToolTips : NativeWindow
    {
      /// <summary>
      /// Attaches to the ListView's handle now if it exists, and again whenever the handle is
      /// recreated.
      /// </summary>
      public ShowItemToolTips(ListView listView)
      {
        listView.ShowItemToolTips = true;

        if (listView.IsHandleCreated)
        {
          AssignHandle(listView.Handle);
        }

        listView.HandleCreated += (sender, e) => AssignHandle(((Control) sender).Handle);
        listView.HandleDestroyed += (s, e) => ReleaseHandle();
      }

      protected override void WndProc(ref Message m)
      {
        // Default handling runs first, so the tooltip is shown before it is raised.
        base.WndProc(ref m);

        // Only process WM_NOTIFY
        if (m.Msg == WM_NOTIFY)
        {
          var nmhdr = (NMHDR)Marshal.PtrToStructure(m.LParam, typeof(NMHDR));
          if (nmhdr.code == TTN_SHOW)
          {
            // The tooltip window is made topmost without moving, resizing or activating it.
            SetWindowPos(nmhdr.hwndFrom, HWND_TOPMOST, 0, 0, 0, 0, SetWindowPosFlags.SWP_NOACTIVATE | SetWindowPosFlags.SWP_NOSIZE | SetWindowPosFlags.SWP_NOMOVE);
          }
        }
      }
    }

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, [MarshalAs(UnmanagedType.LPWStr)] string lParam);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, SetWindowPosFlags uFlags);

    private const int EM_SETCUEBANNER = 0x1501;
    private const int WM_NOTIFY = 0x004E;
    private const int TTN_SHOW = -521;

    private readonly ShowItemToolTips m_showItemToolTips;
    /// <summary>
    /// One static brush is shared by all instances for the highlights.
    /// </summary>
    private static readonly Brush m_highlight = new SolidBrush(Color.Orange);
    private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);

    // List of all items
    private List<SearchListViewItem> m_items = new List<SearchListViewItem>();
    // List of visible items
    private List<SearchListViewItem> m_visibleItems = new List<SearchListViewItem>();
  }
}
