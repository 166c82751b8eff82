/*
 * Lays out a DataForm as tabs of editing controls. Bind keeps the form in tabHost.Tag, clears the
 * pages and calls BindTabs, which adds one page per field group and has BindFields fill it from
 * that group's first field index. BindFields picks a BindField overload by field type. Each
 * overload builds a control, puts the field in its Tag and passes it to LayoutControl, which
 * stacks it under the previous control with a bold label to its left. When the stack reaches the
 * page's bottom, FinishLayoutAndResize grows this control to fit the first page.
 */
namespace Raldatro.DrareTro.Administration
{
    using System;
    using System.Drawing;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Raldatro.DrareTro;
    using Raldatro.DrareTro.Core;
    using Raldatro.DrareTro.Core.Extensions.Data;
    using Raldatro.DrareTro.Core.Extensions.Data.Forms;
    using Raldatro.DrareTro.Core.Extensions.Data.Fields;
	
	public class XDataBoundTabControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Pixels left between stacked controls and above the first one.
		/// </summary>
		public const int DEFAULT_VERTICAL_SPACING = 8;
		public const int DEFAULT_HORIZONTAL_SPACING = 8;
		private Session _cnn;
		private int _verticalSpacing;
		private int _horizontalSpacing;
		/// <summary>
		/// Set to zero in the constructor with no setter exposed; FinishLayoutAndResize never sizes
		/// below these.
		/// </summary>
		private int _minimumWidth;
		private int _minimumHeight;
		/// <summary>
		/// Gates FinishLayoutAndResize; true by default.
		/// </summary>
		private bool _enableParentResize;

	    [System.Diagnostics.DebuggerStepThrough]
	    public XDataBoundTabControl()
	    {
		    //This call is required by the Windows.Forms Designer.
		    InitializeComponent();

		    //Add any initialization after the InitializeComponent() call
		    _verticalSpacing = DEFAULT_VERTICAL_SPACING;
		    _horizontalSpacing = DEFAULT_HORIZONTAL_SPACING;

		    _minimumHeight = 0;
		    _minimumWidth = 0;

		    _enableParentResize = true;
        }
        
		//UserControl overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!(components == null))
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;
		
		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
        internal System.Windows.Forms.TabControl tabHost;
        internal System.Windows.Forms.ToolTip toolTips;

        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabHost = new System.Windows.Forms.TabControl();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            //
            //tabHost
            //
            this.tabHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabHost.Location = new System.Drawing.Point(0, 0);
            this.tabHost.Name = "tabHost";
            this.tabHost.SelectedIndex = 0;
            this.tabHost.Size = new System.Drawing.Size(400, 300);
            this.tabHost.TabIndex = 0;
            //
            //XDataBoundTabControl
            //
            this.Controls.Add(this.tabHost);
            this.Name = "XDataBoundTabControl";
            this.Size = new System.Drawing.Size(400, 300);
            this.Load += new System.EventHandler(this.XDataBoundTabControl_Load);
            this.ResumeLayout(false);
        }

        public int MinimumWidth
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _minimumWidth; }
		}

		public int MinimumHeight
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _minimumHeight; }
		}

		public bool EnableParentResize
		{
			get { return _enableParentResize; }
			set { _enableParentResize = value; }
		}

		public int VerticalSpacing
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _verticalSpacing; }
			[System.Diagnostics.DebuggerStepThrough]
			set { _verticalSpacing = value; }
		}

		public int HorizontalSpacing
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _horizontalSpacing; }
			[System.Diagnostics.DebuggerStepThrough]
			set { _horizontalSpacing = value; }
		}

		/// <summary>
		/// Null before Bind, or after Bind with a null form.
		/// </summary>
		public DataForm XDataForm
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return tabHost.Tag as DataForm; }
		}

		public virtual void Bind(DataForm frm, Session cnn)
		{
			// Stored before BindTabs because BindTabs and BindFields read the form back from Tag.
			this.tabHost.Tag = frm;
			// Clearing first lets Bind be called again with another form without keeping the old
			// pages.
			this.tabHost.TabPages.Clear();

			_cnn = cnn;
			BindTabs();
		}

		protected virtual void BindTabs()
		{
			// Without a form, a single empty page titled General is added instead.
			if (tabHost.Tag != null)
			{
				DataForm frm = (DataForm)this.tabHost.Tag;
				int fieldIndex = 0;

				// fieldIndex is a running total of the fields of earlier groups: with groups of 3
				// and 2 fields, the second page starts at index 3. This relies on
				// ComputeFieldGroups returning groups in field order, with each group's fields
				// together.
				foreach (FieldGroup group in frm.ComputeFieldGroups())
				{
					TabPage t = new TabPage(group.Label);

					this.tabHost.TabPages.Add(t);
					BindFields(t, fieldIndex);
					fieldIndex += group.Fields.Count;
				}
			}
			else
				tabHost.TabPages.Add(new TabPage("General"));
		}

	    /// <summary>
	    /// Binds fields from startingFieldIndex onward and stops at the first field whose group
	    /// label differs from the page's text, so each page gets one run of fields. When parentTab
	    /// is not a TabPage or has empty text, no group check is made and every remaining field is
	    /// bound.
	    /// </summary>
	    protected virtual void BindFields(Control parentTab, int startingFieldIndex)
		{ 
			if (tabHost.Tag != null)
			{
				DataForm frm = (DataForm)tabHost.Tag;
				int i = startingFieldIndex;

				while (i < frm.Fields.Count)
				{
					DataField fld = frm.Fields[i];
					TabPage tabPg = (parentTab as TabPage);

					if (tabPg != null && tabPg.Text != String.Empty)
					{
						FieldGroup group;

						try
						{
							// A field the form cannot place in a group throws ApplicationException
							// and is then treated as part of the current page.
							group = frm.GroupForField(fld);
						}
						catch (ApplicationException)
						{
							group = new FieldGroup(tabPg.Text, false);
						}

						if(group.Label != tabPg.Text)
							break;
					}
					
					// The first matching is test wins, so if one listed field type derives from
					// another, the derived type must be tested first. A field matching none is
					// skipped with no control.
					if (fld is BooleanField)
						BindField((BooleanField)fld, parentTab);
					else if (fld is DateTimeField)
						BindField((DateTimeField)fld, parentTab);
					else if (fld is Int32SingleField)
						BindField((Int32SingleField)fld, parentTab);
					else if (fld is JIDMultiField)
						BindField((JIDMultiField)fld, parentTab);
					else if (fld is JIDSingleField)
						BindField((JIDSingleField)fld, parentTab);
					else if (fld is ListMultiField)
						BindField((ListMultiField)fld, parentTab);
					else if (fld is ListSingleField)
						BindField((ListSingleField)fld, parentTab);
					else if (fld is TextMultiField)
						BindField((TextMultiField)fld, parentTab);
					else if (fld is TextPrivateField)
						BindField((TextPrivateField)fld, parentTab);
					else if (fld is TextSingleField)
						BindField((TextSingleField)fld, parentTab);
					else if (fld is UntypedDataField)
						BindField((UntypedDataField)fld, parentTab);

					++i;
				}
			}
		}
		private void XDataBoundTabControl_Load(object sender, System.EventArgs e)
		{

		}
        #region Layout Helpers

		/// <summary>
		/// Adds ctrl to the page, then places it below the previous child. Each label is added
		/// right after its control, so the previous child is usually the last label, which sits 2
		/// px below its control with the same height. Example: with spacing 8, a first control at
		/// top 8 with final height 21 has its label at 10, so the next control's top is 10 + 21 + 8
		/// = 39.
		/// </summary>
		protected virtual void LayoutControl(Control parentTab, Control ctrl, String labelText, String toolTiptext)
		{
			parentTab.Controls.Add(ctrl);

            //Place the control under the most recently added control
            int top = _verticalSpacing;
            if (parentTab.Controls.Count > 1)
            {
                Control previousSibling = parentTab.Controls[parentTab.Controls.Count - 2];
                top = previousSibling.Location.Y + previousSibling.Height + _verticalSpacing;
            }

			// Labeled controls start at 134, after a 130 px label column; unlabeled ones start at
			// 4.
			ctrl.Location = new Point(labelText == String.Empty ? 4 : (130 + 4), top);
			
			toolTips.SetToolTip(ctrl, toolTiptext);

			// Width fills the page up to a 10 px right margin. Height is the larger of the label
			// text's measured height and the control's own height, plus 1.
			ctrl.Size = new Size(parentTab.Size.Width - ctrl.Location.X - 10, 
                        Math.Max((int)CreateGraphics().MeasureString(labelText, ctrl.Font).Height, ctrl.Height) + 1);

			if (labelText != String.Empty)
			{
				Label lbl = new Label();
				lbl.Text = labelText;
				lbl.Font = new Font(ctrl.Font, FontStyle.Bold);
				lbl.Location = new Point(4, ctrl.Location.Y + 2);
				// Width comes from the bold font's point size, truncated first: 8.25 pt gives 8 ×
				// 6 = 48 px, and from 20 pt upward the factor is 7.
				lbl.Size = new Size(lbl.Font.SizeInPoints < 20 ? (int)lbl.Font.SizeInPoints * 6 : (int)lbl.Font.SizeInPoints * 7, ctrl.Height);
				parentTab.Controls.Add(lbl);
			}

            //Scroll and resize as we go to accomodate tab controls with many controls
			if (ctrl.Location.Y + ctrl.Height >= parentTab.Height)
			{
				// Runs each time a control's bottom reaches the page height, so a long page
				// resizes again as more controls arrive; focus then goes to the page's first
				// child.
				FinishLayoutAndResize();
				parentTab.Controls[0].Focus();
			}
		}
		
		/// <summary>
		/// Sizes this control from the first page only. Width is the rightmost child edge plus a 10
		/// px margin and this control's own X. Height is the last child's bottom plus 10, this
		/// control's Y and the tab header height. Example: a rightmost edge of 290 at X 0 gives
		/// width 300. Results below MinimumWidth or MinimumHeight are raised to them.
		/// </summary>
		protected virtual void FinishLayoutAndResize()
		{
			if (EnableParentResize && tabHost.TabPages.Count > 0 && tabHost.TabPages[0].Controls.Count > 0)
			{
				Control.ControlCollection firstTabControls = tabHost.TabPages[0].Controls;

				int widest = 0;
				foreach (Control ctrl in firstTabControls)
				{
					if (ctrl.Location.X + ctrl.Width > widest)
						widest = ctrl.Location.X + ctrl.Width;
				}

				// The last child is usually a label, whose bottom lies 2 px below its control's.
				Control lastControl = firstTabControls[firstTabControls.Count - 1];

				int newwidth = widest + 10 + this.Location.X;
				int newheight = lastControl.Location.Y + lastControl.Height 
					+ 10 + this.Location.Y + tabHost.ItemSize.Height;
				
				if (newwidth < this.MinimumWidth)
					newwidth = this.MinimumWidth;
				
				if (newheight < this.MinimumHeight)
					newheight = this.MinimumHeight;
				
				this.Width = newwidth;
				this.Height = newheight;
			}
		}
		#endregion
        #region Field Renderers
		protected virtual void BindField(BooleanField fld, Control parentTab)
		{
			System.Windows.Forms.CheckBox chkBox = new System.Windows.Forms.CheckBox();
			chkBox.Tag = fld;
			chkBox.Text = "Yes";
			// The box shows BoolValue as it was at bind time. Its height of 16 feeds the height
			// choice in LayoutControl, which replaces the width.
			chkBox.Size = new Size(15, 16);
			chkBox.Checked = fld.BoolValue;
			LayoutControl(parentTab, chkBox, fld.Label, fld.Description);
		}
		
		/// <summary>
		/// The picker is bound to the field before it is laid out.
		/// </summary>
		protected virtual void BindField(DateTimeField fld, Control parentTab)
		{
			DateTimeFieldDatePicker dtLbl = new DateTimeFieldDatePicker();
			dtLbl.Tag = fld;
			dtLbl.DataSource = fld;
			dtLbl.DataBind();
			LayoutControl(parentTab, dtLbl, fld.Label, fld.Description);
		}
		
		protected virtual void BindField(Int32SingleField fld, Control parentTab)
		{
			System.Windows.Forms.TextBox txtBox = new System.Windows.Forms.TextBox();
			txtBox.Tag = fld;
			txtBox.Multiline = false;
			// A null Value throws here, since it is shown through ToString.
			txtBox.Text = fld.Value.ToString();
			LayoutControl(parentTab, txtBox, fld.Label, fld.Description);
		}
		
		protected virtual void BindField(JIDMultiField fld, Control parentTab)
		{
			System.Windows.Forms.ListBox listBox = new System.Windows.Forms.ListBox();
			listBox.Tag = fld;
			listBox.SelectionMode = SelectionMode.One;
			listBox.Size = new Size(140,64);

			// Value must be a JabberIDCollection; each ID is listed by its string form.
			foreach(Raldatro.DrareTro.Base.JabberID opt in (Raldatro.DrareTro.Base.JabberIDCollection)fld.Value)
			{
				listBox.Items.Add(opt.ToString());
			}
			for (int i = 0; i < listBox.Items.Count; i++)
			{
				if (fld.Value + "" == listBox.Items[i] + "")
				{
					listBox.SelectedIndex = i;
					break;
				}
			}
			
			LayoutControl(parentTab, listBox, fld.Label, fld.Description);
		}
		
		protected virtual void BindField(JIDSingleField fld, Control parentTab)
		{
			TextBox txtBox = new TextBox();
			txtBox.Tag = fld;
			txtBox.Multiline = false;
			txtBox.Text = fld.Value.ToString();
			LayoutControl(parentTab, txtBox, fld.Label, fld.Description);
		}
		
		protected virtual void BindField(ListMultiField fld, Control parentTab)
		{
			System.Windows.Forms.ListBox listBox = new System.Windows.Forms.ListBox();
			listBox.Tag = fld;
			// MultiSimple lets each click toggle one item.
			listBox.SelectionMode = SelectionMode.MultiSimple;
			listBox.Size = new Size(140,64);
			
			foreach(ListOption opt in fld.Options)
				listBox.Items.Add(opt.Value);

			// Each option whose text equals one of the field's values is selected, with + ""
			// turning nulls into empty strings before comparing. Example: values a and c among
			// options a, b, c select items 0 and 2.
			System.Collections.Generic.IList<string> ascores = fld.Values;
			if (ascores != null)
			{
				for (int i = 0; i < listBox.Items.Count; i++)
				{
					foreach(String selection in ascores)
						if (selection + "" == listBox.Items[i] + "")
							listBox.SetSelected(i, true);
				}
			}
				
			LayoutControl(parentTab, listBox, fld.Label, fld.Description);
		}
		
		protected virtual void BindField(ListSingleField fld, Control parentTab)
		{
			// This combo box copies later selection changes back into the field.
			ListSingleFieldListBox listbox = new ListSingleFieldListBox();
			listbox.Tag = fld;
			listbox.DataSource = fld;
			listbox.DataBind();

			LayoutControl(parentTab, listbox, fld.Label, fld.Description);
		}
		
		protected virtual void BindField(TextMultiField fld, Control parentTab)
		{
			System.Windows.Forms.TextBox txtBox = new System.Windows.Forms.TextBox();
			// Height 200 is kept, because LayoutControl takes the larger of it and the label
			// height and adds 1, giving 201; the width is recomputed there.
			txtBox.Size = new Size(parentTab.Size.Width - txtBox.Location.X - 10, 200);
			txtBox.Tag = fld;
			txtBox.Multiline = true;
			txtBox.ScrollBars = ScrollBars.Both;
			txtBox.WordWrap = false;
			txtBox.AcceptsReturn = true;
			txtBox.Text = fld.StringValue;
			LayoutControl(parentTab, txtBox, fld.Label, fld.Description);
		}
		
		protected virtual void BindField(TextPrivateField fld, Control parentTab)
		{
			System.Windows.Forms.TextBox txtBox = new System.Windows.Forms.TextBox();
			txtBox.Tag = fld;
			txtBox.Multiline = false;
			// Masks each character with an asterisk.
			txtBox.PasswordChar = '*';
			// Value must be a string or null, or the cast throws.
			txtBox.Text = (String)fld.Value;
			LayoutControl(parentTab, txtBox, fld.Label, fld.Description);
		}

		protected virtual void BindField(TextSingleField fld, Control parentTab)
		{
			// This text box copies later edits back into the field.
			TextSingleFieldTextBox txtBox = new TextSingleFieldTextBox();
			txtBox.Tag = fld;
			txtBox.DataSource = fld;
			txtBox.DataBind();

			LayoutControl(parentTab, txtBox, fld.Label, fld.Description);
		}

		protected virtual void BindField(UntypedDataField fld, Control parentTab)
		{
			System.Windows.Forms.TextBox txtBox = new System.Windows.Forms.TextBox();
			txtBox.Tag = fld;
			// Shown as wrapped multiline text from StringValue, with its height set by
			// LayoutControl.
			txtBox.Multiline = true;
			txtBox.WordWrap = true;
			txtBox.AcceptsReturn = true;
			txtBox.Text = fld.StringValue;
			LayoutControl(parentTab, txtBox, fld.Label, fld.Description);
		}
        #endregion
    }
}
