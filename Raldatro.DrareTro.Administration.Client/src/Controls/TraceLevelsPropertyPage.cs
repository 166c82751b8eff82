/*
 * Shows one grid row per traced class, each with a combo box for its trace level, and sends the
 * chosen levels back to a TraceSession. OnGetData fetches the current levels as a DataSet.
 * OnDataBind turns the Class, Level and Description columns of its first table into
 * TraceLevelDataGridViewRow objects. OnApply copies every row's class name and integer level into
 * a fresh levels DataSet and passes it to ChangeTraceLevels. Several rows can be changed at once:
 * the context menu sets the level on all selected rows, and a combo edit made while several rows
 * are selected is copied to all of them through _rowsIndexesToEdit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.AdminTrace;
using Raldatro.Trace;
using Raldatro.Windows.Forms;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
	public class TraceLevelsPropertyPage : PropertyControl
	{
		private IContainer components = null;
		private System.Windows.Forms.DataGridView TraceLevelDataGridView;
		private System.Windows.Forms.DataGridViewTextBoxColumn ClassNameColumn;
		private System.Windows.Forms.DataGridViewComboBoxColumn TraceLevelColumn;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem verboseToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem infoToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem warningToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem errorToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem offToolStripMenuItem;

		private TraceSession _traceSession;
		private DataSet _traceDataSet;
		/// <summary>
		/// Filled by CellBeginEdit and read by CellEndEdit. It stays empty when at most one row is
		/// selected, so the copy step then does nothing.
		/// </summary>
		private List<int> _rowsIndexesToEdit;

		public TraceLevelsPropertyPage(TraceSession traceSession)
		{
			InitializeComponent();
			_traceSession = traceSession;
		}

		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.TraceLevelDataGridView = new System.Windows.Forms.DataGridView();
			this.ClassNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.TraceLevelColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.verboseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.infoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.warningToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.errorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.offToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(this.TraceLevelDataGridView)).BeginInit();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// TraceLevelDataGridView
			// 
			this.TraceLevelDataGridView.AllowUserToAddRows = false;
			this.TraceLevelDataGridView.AllowUserToDeleteRows = false;
			this.TraceLevelDataGridView.AllowUserToOrderColumns = true;
			this.TraceLevelDataGridView.AllowUserToResizeRows = false;
			this.TraceLevelDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.TraceLevelDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ClassNameColumn,
            this.TraceLevelColumn});
			this.TraceLevelDataGridView.ContextMenuStrip = this.contextMenuStrip1;
			this.TraceLevelDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TraceLevelDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.TraceLevelDataGridView.Location = new System.Drawing.Point(0, 0);
			this.TraceLevelDataGridView.Name = "TraceLevelDataGridView";
			this.TraceLevelDataGridView.RowHeadersVisible = false;
			this.TraceLevelDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.TraceLevelDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.TraceLevelDataGridView.ShowCellErrors = false;
			this.TraceLevelDataGridView.ShowEditingIcon = false;
			this.TraceLevelDataGridView.ShowRowErrors = false;
			this.TraceLevelDataGridView.Size = new System.Drawing.Size(422, 400);
			this.TraceLevelDataGridView.TabIndex = 5;
			this.TraceLevelDataGridView.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.TraceLevelDataGridView_CellBeginEdit);
			this.TraceLevelDataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.TraceLevelDataGridView_CellEndEdit);
			// 
			// ClassNameColumn
			// 
			this.ClassNameColumn.Frozen = true;
			this.ClassNameColumn.HeaderText = "Class Name";
			this.ClassNameColumn.Name = "ClassNameColumn";
			this.ClassNameColumn.ReadOnly = true;
			this.ClassNameColumn.Width = 270;
			// 
			// TraceLevelColumn
			// 
			this.TraceLevelColumn.Frozen = true;
			this.TraceLevelColumn.HeaderText = "Trace Level";
			this.TraceLevelColumn.Name = "TraceLevelColumn";
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.verboseToolStripMenuItem,
            this.infoToolStripMenuItem,
            this.warningToolStripMenuItem,
            this.errorToolStripMenuItem,
            this.toolStripSeparator1,
            this.offToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(126, 120);
			// 
			// verboseToolStripMenuItem
			// 
			this.verboseToolStripMenuItem.Name = "verboseToolStripMenuItem";
			this.verboseToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.verboseToolStripMenuItem.Text = "&Verbose";
			this.verboseToolStripMenuItem.Click += new System.EventHandler(this.verboseToolStripMenuItem_Click);
			// 
			// infoToolStripMenuItem
			// 
			this.infoToolStripMenuItem.Name = "infoToolStripMenuItem";
			this.infoToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.infoToolStripMenuItem.Text = "&Info";
			this.infoToolStripMenuItem.Click += new System.EventHandler(this.infoToolStripMenuItem_Click);
			// 
			// warningToolStripMenuItem
			// 
			this.warningToolStripMenuItem.Name = "warningToolStripMenuItem";
			this.warningToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.warningToolStripMenuItem.Text = "&Warning";
			this.warningToolStripMenuItem.Click += new System.EventHandler(this.warningToolStripMenuItem_Click);
			// 
			// errorToolStripMenuItem
			// 
			this.errorToolStripMenuItem.Name = "errorToolStripMenuItem";
			this.errorToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.errorToolStripMenuItem.Text = "&Error";
			this.errorToolStripMenuItem.Click += new System.EventHandler(this.errorToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(149, 6);
			// 
			// offToolStripMenuItem
			// 
			this.offToolStripMenuItem.Name = "offToolStripMenuItem";
			this.offToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.offToolStripMenuItem.Text = "&Off";
			this.offToolStripMenuItem.Click += new System.EventHandler(this.offToolStripMenuItem_Click);
			// 
			// TraceLevelsPropertyPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.TraceLevelDataGridView);
			this.MinimumSize = new System.Drawing.Size(0, 0);
			this.Name = "TraceLevelsPropertyPage";
			this.Size = new System.Drawing.Size(422, 400);
			((System.ComponentModel.ISupportInitialize)(this.TraceLevelDataGridView)).EndInit();
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		protected override void OnGetData(EventArgs e)
		{
			base.OnGetData(e);
			_traceDataSet = _traceSession.GetCurrentTraceLevels();
		}

		protected override void OnDataBind(EventArgs e)
		{
			base.OnDataBind(e);
			if (!IsDataInitialized)
				return;

			TraceLevelDataGridView.SuspendLayout();
			try
			{
				TraceLevelDataGridView.Rows.Clear();

				// Only the first table is read. Level is converted to int and cast to the enum,
				// and Description becomes the row's tooltip.
				foreach (DataRow row in _traceDataSet.Tables[0].Rows)
				{
					string className = Convert.ToString(row["Class"]);
					Raldatro.Trace.TraceLevel level = (Raldatro.Trace.TraceLevel)Convert.ToInt32(row["Level"]);
					string description = Convert.ToString(row["Description"]);
					TraceLevelDataGridView.Rows.Add(new TraceLevelDataGridViewRow(className, level, description));
				}
			}
			finally
			{
				TraceLevelDataGridView.ResumeLayout();
			}
		}

		/// <summary>
		///  Called when the user wants to save the changes made on the control.
		/// </summary>
		public override void OnApply()
		{
			// Without a session, or with one that has not started, Apply sends nothing and the
			// edits remain only in the grid.
			if (_traceSession == null)
				return;
			if (!_traceSession.Started)
				return;

			this.Cursor = Cursors.WaitCursor;
			try
			{
				using (DataSet dataSet = Raldatro.Trace.TraceSettings.CreateLevelsDataSet())
				{
					DataTable levelsTable = dataSet.Tables[0];

					foreach (TraceLevelDataGridViewRow row in TraceLevelDataGridView.Rows)
					{
						// Each object array fills the table's columns in order: the class name
						// first, then the level as an int.
						levelsTable.Rows.Add(new object[] { row.ClassName, Convert.ToInt32(row.TraceLevel) });
					}
					_traceSession.ChangeTraceLevels(dataSet);
				}
			}
			catch (Exception ex)
			{
				MessageHandler.ShowError("Error occurred changing trace levels", ex);
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		private void TraceLevelDataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			foreach (int rowIndex in _rowsIndexesToEdit)
			{
				// Writes the value just committed in the edited cell into the same column of every
				// captured row, including the edited row itself.
				TraceLevelDataGridView[e.ColumnIndex, rowIndex].Value = TraceLevelDataGridView[e.ColumnIndex, e.RowIndex].Value;
			}
		}

		private void TraceLevelDataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			_rowsIndexesToEdit = new List<int>();

			// Row indexes are recorded only for multi-row selections, so a single-row edit stays
			// confined to that row.
			if (TraceLevelDataGridView.SelectedRows.Count > 1)
			{
				foreach (TraceLevelDataGridViewRow row in TraceLevelDataGridView.SelectedRows)
				{
					_rowsIndexesToEdit.Add(row.Index);
				}
			}
		}

		#region Context Menu handlers

		private void verboseToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SetLevel(Raldatro.Trace.TraceLevel.Verbose);
		}

		private void infoToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SetLevel(Raldatro.Trace.TraceLevel.Information);
		}

		private void warningToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SetLevel(Raldatro.Trace.TraceLevel.Warning);
		}

		private void errorToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SetLevel(Raldatro.Trace.TraceLevel.Error);
		}

		private void offToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SetLevel(Raldatro.Trace.TraceLevel.Off);
		}

		private void SetLevel(Raldatro.Trace.TraceLevel newLevel)
		{
			if (TraceLevelDataGridView.SelectedRows.Count == 0)
				return;

			// Every selected row gets the new level through its TraceLevel setter, which updates
			// its combo cell directly.
			foreach (TraceLevelDataGridViewRow row in TraceLevelDataGridView.SelectedRows)
			{
				row.TraceLevel = newLevel;
			}
		}

		#endregion
	}

	internal class TraceLevelDataGridViewRow : DataGridViewRow
	{
		/// <summary>
		/// Built once and shared as the DataSource of every row's combo cell. It holds one row for
		/// each value of the TraceLevel enum.
		/// </summary>
		private static readonly System.Data.DataTable _availableTraceLevels = GetTraceLevels();

		DataGridViewTextBoxCell classNameCell = new DataGridViewTextBoxCell();
		DataGridViewComboBoxCell traceLevelCell = new DataGridViewComboBoxCell();
		private string _tooltip;

		public TraceLevelDataGridViewRow(string className, Raldatro.Trace.TraceLevel level, string tooltip)
		{
			classNameCell = new DataGridViewTextBoxCell();
			traceLevelCell = new DataGridViewComboBoxCell();

			classNameCell.Value = className;
			_tooltip = tooltip;

			// ValueMember is the int column, so Value must hold an int. That is why the
			// constructor and the setter cast the enum to int.
			traceLevelCell.DataSource = _availableTraceLevels;
			traceLevelCell.ValueMember = "TraceLevel";
			traceLevelCell.DisplayMember = "TraceLevelText";
			traceLevelCell.Value = (int)level;
			// The cells are added in the same order as the grid columns: class name, then trace
			// level.
			this.Cells.Add(classNameCell);
			this.Cells.Add(traceLevelCell);
		}

		private static System.Data.DataTable GetTraceLevels()
		{
			System.Data.DataTable levels = new System.Data.DataTable("TraceLevels");
			levels.Columns.Add(new DataColumn("TraceLevel", typeof(int)));
			levels.Columns.Add(new DataColumn("TraceLevelText", typeof(string)));
			foreach (Raldatro.Trace.TraceLevel level in Enum.GetValues(typeof(Raldatro.Trace.TraceLevel)))
			{
				// Pairs each enum value's int with its name; Verbose, for example, is listed under
				// the text "Verbose".
				levels.Rows.Add(new object[] { (int)level, level.ToString() });
			}
			return levels;
		}

		public string ClassName
		{
			get
			{
				return (string)classNameCell.Value;
			}
		}

		public string ShortClassName
		{
			get
			{
				// Takes the text after the last dot, so "A.B.Widget" gives "Widget". With no dot,
				// LastIndexOf returns -1, the start index becomes 0 and the whole name is
				// returned.
				return ((string)classNameCell.Value).Substring(((string)classNameCell.Value).LastIndexOf('.')+1);
			}
		}

		public string Tooltip
		{
			get { return _tooltip; }
		}

		public Raldatro.Trace.TraceLevel TraceLevel
		{
			get 
			{
				// Value holds the int stored by the constructor or the setter, or the combo's int
				// value member after an edit, and is cast back to the enum here.
				return (Raldatro.Trace.TraceLevel)traceLevelCell.Value;
			}
			set
			{
				traceLevelCell.Value = (int)value;
			}
		}
	}
}
