/*
 * Collects the settings for a contracts-list formula in Excel through a Windows Forms dialog, and
 * also holds a placeholder parameters dialog and a picture conversion helper. Items in the
 * exchange box come only from SetExchanges, since the designer adds none. validateControls runs
 * every check together, while the per-control Validating handlers re-check a single box as focus
 * leaves it. ExchangeName, CountyCode, InstrumentTypes and Fields turn the current control values
 * into formula-ready values. RTDParametersDialogFactory hands out DummyDialog for every ID, and
 * PictureConverter turns images and icons into COM pictures and back.
 */
namespace NordeTia
{
    using System;
    using System.Windows.Forms;
    using stdole;
    using System.Linq;
    using Microsoft.Office.Interop.Excel;
    using System.Text.RegularExpressions;
    using System.ComponentModel;

    /// <summary>
    /// The class is sealed and not partial, so members used here but not declared, such as
    /// Application, m_errorProvider, m_description, m_outRefEdit, the panels and the shared
    /// validators, come from FormulaParamDialog.
    /// </summary>
    public sealed class InstrumentsDialog : FormulaParamDialog
    {
        public InstrumentsDialog(Microsoft.Office.Interop.Excel.Application i_app)
            : base(i_app)
        {
            // InitializeComponent creates m_countryCode, so it must run before SetApplication, or
            // that call would reach a null field.
            InitializeComponent();
            // The country box can pick cells, so it needs the Excel application from the base
            // dialog.
            m_countryCode.SetApplication(Application);
            m_description.Text = "Select exchange and country filters and market type to display";
        }

        public string ExchangeName
        {
            get
            {
                // The name is wrapped in double quotes so it can go into the formula as a string
                // literal, e.g. NYSE becomes "NYSE". Quotes inside the name are not escaped.
                return "\"" + m_exchangeName.Text + "\"";
            }
        }

        /// <summary>
        /// Unlike ExchangeName, the text is returned unquoted. Validation lets through a cell
        /// address such as B2 or a code the user typed with its own quotes, such as "US", so either
        /// can go into a formula as is. An empty box gives an empty string.
        /// </summary>
        public string CountyCode
        {
            get
            {
                return m_countryCode.Text;
            }
        }

        public InstrumentType[] InstrumentTypes
        {
            get
            {
                int count = m_types.CheckedItems.Count;
                // Starts as an empty array so callers never get null when no type is checked.
                var instrumentTypes = new InstrumentType[0];
                if (count > 0)
                {
                    instrumentTypes = new InstrumentType[count];
                    for (int i = 0; i < count; i++)
                    {
                        // Maps each checked item's display text, e.g. "Fixed Income", to its RTD
                        // type. Output follows CheckedItems order; with none checked, an empty
                        // array is returned.
                        instrumentTypes[i] = FormulaFormatter.ConvertInstrumentTypeFromUIToRTD(m_types.CheckedItems[i].Text);
                    }
                }

                return instrumentTypes;
            }
        }

        public string[] Fields
        {
            get
            {
                // Returns the display texts of the checked fields in list order. "Name" starts
                // checked, so the default is at least one field.
                return (from i in m_fields.CheckedItems.Cast<ListViewItem>()
                        select i.Text).ToArray();
            }
        }

        /// <summary>
        /// The new list replaces the old one, and duplicates are kept. A null sequence makes
        /// OrderBy throw before anything is added, but the Clear has already run, so the box is
        /// left empty.
        /// </summary>
        public void SetExchanges(System.Collections.Generic.IEnumerable<string> exchanges)
        {
            m_exchangeName.Items.Clear();
            // Exchanges are sorted alphabetically, and any previous list is replaced.
            m_exchangeName.Items.AddRange(exchanges.OrderBy(item => item).ToArray());
        }

        /// <summary>
        /// Shared by the Select all and Select none buttons. Only the market-type list is changed;
        /// the field checks in m_fields stay as they are.
        /// </summary>
        private void setCheckedAllTypes(bool i_checked)
        {
            foreach (var item in m_types.Items)
            {
                ((ListViewItem)item).Checked = i_checked;
            }
        }

        private void m_selectAllBtn_Click(object i_sender, EventArgs i_e)
        {
            setCheckedAllTypes(true);
        }

        private void m_selectNoneBtn_Click(object i_sender, EventArgs i_e)
        {
            setCheckedAllTypes(false);
        }

        /// <summary>
        /// The sender is typed as the ref-edit control so validateControls can call this directly
        /// without a real event. The lambda returns the error message, or null when the text is
        /// valid; for example, "A1" and "\"GB\"" pass, while "GBR" fails.
        /// </summary>
        private void countryCode_Validating(QUAREVIARefEdit.QUAREVIARefEdit i_sender, CancelEventArgs i_e)
        {
            // Empty input passes because the country filter is optional. Otherwise accept a cell
            // address (1-3 letters, 1-7 digits, each part optionally prefixed by $, e.g. "$AB$12")
            // or a quoted two-letter code such as "US" typed with its quotes.
            ValidatingUtils.Validate(i_sender, i_e, m_errorProvider, () =>
                (i_sender.Text.Length > 0 && !Regex.IsMatch(i_sender.Text, "^\\$?[a-zA-Z]{1,3}\\$?[0-9]{1,7}$") && !Regex.IsMatch(i_sender.Text, "^\"[a-zA-Z]{2}\"$"))
                ? "Please enter a two character name or cell address" : null
                );
        }

        /// <summary>
        /// Runs every check when the whole form is validated, in this order. The last check
        /// compares the country cell with the output range, so it needs both controls.
        /// </summary>
        protected override void validateControls(CancelEventArgs i_arg)
        {
            ValidatingUtils.ValidateEmptyTextControl(m_exchangeName, i_arg, m_errorProvider, "Please select Exchange name.");
            countryCode_Validating(m_countryCode, i_arg);
            listViewChecked_Validating(m_fields, i_arg);
            outputRange_Validating(m_outRefEdit, i_arg);
            // The country code may be a cell reference, so it is checked against the output range
            // as well.
            rangesIntersection_Validating(m_countryCode, m_outRefEdit, i_arg);
        }

        /// <summary>
        /// The designer wires this to the combo's Validating event, so the check runs when focus
        /// leaves the box, not only when the whole form is validated.
        /// </summary>
        private void m_exchangeName_Validating(object sender, CancelEventArgs e)
        {
            // Clears the previous error first so a corrected value stops showing the old message.
            m_errorProvider.SetError(m_exchangeName, null);
            ValidatingUtils.ValidateEmptyTextControl(m_exchangeName, e, m_errorProvider, "Please select Exchange name.");
        }

        private void m_countryCode_Validating(object sender, CancelEventArgs e)
        {
            // Clears the old error before revalidating. The second check applies only to the
            // reference-edit quoting rule.
            m_errorProvider.SetError(m_countryCode, null);
            countryCode_Validating(m_countryCode, e);
            refEditSingleQuote_Validating(m_countryCode, e);
        }

        #region Code generated by Win Forms Designer
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("Futures");
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("Stocks");
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem("Fixed Income");
            System.Windows.Forms.ListViewItem listViewItem4 = new System.Windows.Forms.ListViewItem("Indices");
            System.Windows.Forms.ListViewItem listViewItem5 = new System.Windows.Forms.ListViewItem("Cash");
            System.Windows.Forms.ListViewItem listViewItem6 = new System.Windows.Forms.ListViewItem("Currencies");
            System.Windows.Forms.ListViewItem listViewItem7 = new System.Windows.Forms.ListViewItem("Reports");
            System.Windows.Forms.ListViewItem listViewItem8 = new System.Windows.Forms.ListViewItem("Name");
            System.Windows.Forms.ListViewItem listViewItem9 = new System.Windows.Forms.ListViewItem("Description");
            System.Windows.Forms.ListViewItem listViewItem10 = new System.Windows.Forms.ListViewItem("Country");
            this.m_exchangeLabel = new System.Windows.Forms.Label();
            this.m_countryLabel = new System.Windows.Forms.Label();
            this.m_exchangeName = new System.Windows.Forms.ComboBox();
            this.m_countryCode = new QUAREVIARefEdit.QUAREVIARefEdit();
            this.m_selectNoneBtn = new System.Windows.Forms.Button();
            this.m_selectAllBtn = new System.Windows.Forms.Button();
            this.m_marketTypeLabel = new System.Windows.Forms.Label();
            this.m_types = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.m_fields = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.m_filterGroup = new System.Windows.Forms.GroupBox();
            this.m_infoGroup = new System.Windows.Forms.GroupBox();
            this.panelOutput.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.panelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.m_errorProvider).BeginInit();
            this.m_filterGroup.SuspendLayout();
            this.m_infoGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_exchangeLabel
            // 
            this.m_exchangeLabel.AutoSize = true;
            this.m_exchangeLabel.Location = new System.Drawing.Point(11, 64);
            this.m_exchangeLabel.Name = "m_exchangeLabel";
            this.m_exchangeLabel.Size = new System.Drawing.Size(58, 13);
            this.m_exchangeLabel.TabIndex = 0;
            this.m_exchangeLabel.Text = "Exchange:";
            // 
            // m_countryLabel
            // 
            this.m_countryLabel.AutoSize = true;
            this.m_countryLabel.Location = new System.Drawing.Point(11, 90);
            this.m_countryLabel.Name = "m_countryLabel";
            this.m_countryLabel.Size = new System.Drawing.Size(141, 13);
            this.m_countryLabel.TabIndex = 2;
            this.m_countryLabel.Text = "Country (optional, e.g., \'US\'):";
            // 
            // m_exchangeName
            // 
            this.m_exchangeName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_exchangeName.Location = new System.Drawing.Point(157, 62);
            this.m_exchangeName.Name = "m_exchangeName";
            this.m_exchangeName.Size = new System.Drawing.Size(148, 21);
            this.m_exchangeName.TabIndex = 1;
            this.m_exchangeName.Validating += new System.ComponentModel.CancelEventHandler(this.m_exchangeName_Validating);
            // 
            // m_countryCode
            // 
            this.m_countryCode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_countryCode.Location = new System.Drawing.Point(157, 89);
            this.m_countryCode.MaximumSize = new System.Drawing.Size(1000, 200);
            this.m_countryCode.MinimumSize = new System.Drawing.Size(100, 20);
            this.m_countryCode.Name = "m_countryCode";
            this.m_countryCode.Size = new System.Drawing.Size(148, 20);
            this.m_countryCode.TabIndex = 3;
            this.m_countryCode.UseAbsoluteRange = false;
            this.m_countryCode.Validating += new System.ComponentModel.CancelEventHandler(this.m_countryCode_Validating);
            // 
            // m_selectNoneBtn
            // 
            this.m_selectNoneBtn.Location = new System.Drawing.Point(228, 77);
            this.m_selectNoneBtn.Name = "m_selectNoneBtn";
            this.m_selectNoneBtn.Size = new System.Drawing.Size(75, 23);
            this.m_selectNoneBtn.TabIndex = 1;
            this.m_selectNoneBtn.Text = "Select none";
            this.m_selectNoneBtn.UseVisualStyleBackColor = true;
            this.m_selectNoneBtn.Click += new System.EventHandler(this.m_selectNoneBtn_Click);
            // 
            // m_selectAllBtn
            // 
            this.m_selectAllBtn.Location = new System.Drawing.Point(147, 77);
            this.m_selectAllBtn.Name = "m_selectAllBtn";
            this.m_selectAllBtn.Size = new System.Drawing.Size(75, 23);
            this.m_selectAllBtn.TabIndex = 0;
            this.m_selectAllBtn.Text = "Select all";
            this.m_selectAllBtn.UseVisualStyleBackColor = true;
            this.m_selectAllBtn.Click += new System.EventHandler(this.m_selectAllBtn_Click);
            // 
            // m_marketTypeLabel
            // 
            this.m_marketTypeLabel.AutoSize = true;
            this.m_marketTypeLabel.Location = new System.Drawing.Point(12, 87);
            this.m_marketTypeLabel.Name = "m_marketTypeLabel";
            this.m_marketTypeLabel.Size = new System.Drawing.Size(70, 13);
            this.m_marketTypeLabel.TabIndex = 2;
            this.m_marketTypeLabel.Text = "Market Type:";
            // 
            // m_types
            // 
            this.m_types.CheckBoxes = true;
            this.m_types.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.m_types.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.m_types.HideSelection = false;
            listViewItem1.StateImageIndex = 0;
            listViewItem2.StateImageIndex = 0;
            listViewItem3.StateImageIndex = 0;
            listViewItem4.StateImageIndex = 0;
            listViewItem5.StateImageIndex = 0;
            listViewItem6.StateImageIndex = 0;
            listViewItem7.StateImageIndex = 0;
            this.m_types.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2,
            listViewItem3,
            listViewItem4,
            listViewItem5,
            listViewItem6,
            listViewItem7});
            this.m_types.Location = new System.Drawing.Point(15, 108);
            this.m_types.Name = "m_types";
            this.m_types.Size = new System.Drawing.Size(288, 129);
            this.m_types.TabIndex = 3;
            this.m_types.UseCompatibleStateImageBehavior = false;
            this.m_types.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Contract types";
            this.columnHeader1.Width = 200;
            // 
            // m_fields
            // 
            this.m_fields.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_fields.CheckBoxes = true;
            this.m_fields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2});
            this.m_fields.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            listViewItem8.Checked = true;
            listViewItem8.StateImageIndex = 1;
            listViewItem9.StateImageIndex = 0;
            listViewItem10.StateImageIndex = 0;
            this.m_fields.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem8,
            listViewItem9,
            listViewItem10});
            this.m_fields.Location = new System.Drawing.Point(15, 19);
            this.m_fields.Name = "m_fields";
            this.m_fields.Size = new System.Drawing.Size(288, 61);
            this.m_fields.TabIndex = 4;
            this.m_fields.UseCompatibleStateImageBehavior = false;
            this.m_fields.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Fields";
            this.columnHeader2.Width = 200;
            // 
            // m_filterGroup
            // 
            this.m_filterGroup.Controls.Add(this.m_selectAllBtn);
            this.m_filterGroup.Controls.Add(this.m_selectNoneBtn);
            this.m_filterGroup.Controls.Add(this.m_types);
            this.m_filterGroup.Controls.Add(this.m_marketTypeLabel);
            this.m_filterGroup.Location = new System.Drawing.Point(0, 40);
            this.m_filterGroup.Name = "m_filterGroup";
            this.m_filterGroup.Size = new System.Drawing.Size(320, 246);
            this.m_filterGroup.TabIndex = 4;
            this.m_filterGroup.TabStop = false;
            this.m_filterGroup.Text = "Filter instruments by:";
            // 
            // m_infoGroup
            // 
            this.m_infoGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.m_infoGroup.Controls.Add(this.m_fields);
            this.m_infoGroup.Location = new System.Drawing.Point(0, 282);
            this.m_infoGroup.Name = "m_infoGroup";
            this.m_infoGroup.Size = new System.Drawing.Size(316, 85);
            this.m_infoGroup.TabIndex = 5;
            this.m_infoGroup.TabStop = false;
            this.m_infoGroup.Text = "Contract information to display";
            // 
            // InstrumentsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(319, 441);
            this.Controls.Add(this.m_infoGroup);
            this.Controls.Add(this.m_countryCode);
            this.Controls.Add(this.m_exchangeName);
            this.Controls.Add(this.m_exchangeLabel);
            this.Controls.Add(this.m_countryLabel);
            this.Controls.Add(this.m_filterGroup);
            this.Name = "InstrumentsDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Get a Contracts List";
            this.Controls.SetChildIndex(this.m_filterGroup, 0);
            this.Controls.SetChildIndex(this.m_countryLabel, 0);
            this.Controls.SetChildIndex(this.m_exchangeLabel, 0);
            this.Controls.SetChildIndex(this.m_exchangeName, 0);
            this.Controls.SetChildIndex(this.m_countryCode, 0);
            this.Controls.SetChildIndex(this.m_infoGroup, 0);
            this.Controls.SetChildIndex(this.panelBottom, 0);
            this.Controls.SetChildIndex(this.panelOutput, 0);
            this.Controls.SetChildIndex(this.panelTop, 0);
            this.panelOutput.ResumeLayout(false);
            this.panelOutput.PerformLayout();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.panelBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.m_errorProvider).EndInit();
            this.m_filterGroup.ResumeLayout(false);
            this.m_filterGroup.PerformLayout();
            this.m_infoGroup.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label m_exchangeLabel;
        private System.Windows.Forms.Label m_countryLabel;
        private System.Windows.Forms.ComboBox m_exchangeName;
        private QUAREVIARefEdit.QUAREVIARefEdit m_countryCode;
        private System.Windows.Forms.Button m_selectNoneBtn;
        private System.Windows.Forms.Button m_selectAllBtn;
        private System.Windows.Forms.Label m_marketTypeLabel;
        /// <summary>
        /// The seven market types. Their display texts must match what
        /// ConvertInstrumentTypeFromUIToRTD expects, because InstrumentTypes passes them to it
        /// unchanged.
        /// </summary>
        private System.Windows.Forms.ListView m_types;
        /// <summary>
        /// The three field names shown here are returned verbatim by Fields; "Name" is the only one
        /// checked at start-up.
        /// </summary>
        private System.Windows.Forms.ListView m_fields;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.GroupBox m_filterGroup;
        private System.Windows.Forms.GroupBox m_infoGroup;
    }

    #region Dummy dialog classes
    /// <summary>
    /// Placeholder implementation. Every parameter name yields "DummyParameter", defaults passed in
    /// are ignored, and Show displays a message box and then reports true.
    /// </summary>
    class DummyDialog : IRTDParametersDialog
    {
        #region IParametersDialog Members

        public string GetParameterString(string i_paramName)
        {
            return "DummyParameter";
        }

        public void SetDefaultParameterString(string i_paramName, string i_value)
        {
            return;
        }

        public bool Show()
        {
            MessageBox.Show(" Dummy parameters dialog");
            return true;
        }

        #endregion
    }

    static class RTDParametersDialogFactory
    {
        public static IRTDParametersDialog createParametersDialog(string i_dialogID)
        {
                // Every dialog ID, null included, gets the placeholder dialog.
                return new DummyDialog();
        }
    }
    #endregion

    /// <summary>
    /// Derives from AxHost only to reach its protected static picture conversion helpers. The
    /// private constructor means it is never instantiated.
    /// </summary>
    class PictureConverter : AxHost
    {
	    /// <summary>
	    /// AxHost's constructors require a class ID string, so one has to be passed even though no
	    /// instance is ever created.
	    /// </summary>
	    private PictureConverter() : base(string.Empty) {}
	
	    /// <summary>
	    /// GetIPictureDispFromPicture returns an object, so it is cast to the stdole picture
	    /// interface that COM callers expect.
	    /// </summary>
	    public static IPictureDisp ImageToPictureDisp(System.Drawing.Image image)
	    {
		    return (IPictureDisp)AxHost.GetIPictureDispFromPicture(image);
        }
        public static IPictureDisp IconToPictureDisp(System.Drawing.Icon icon)
	    {
		    // Icons are converted through a bitmap because the picture helper takes an Image.
		    return ImageToPictureDisp(icon.ToBitmap());
        }
	    /// <summary>
	    /// Inverse of ImageToPictureDisp. It reads a COM picture back into a System.Drawing.Image
	    /// through the same protected AxHost helpers.
	    /// </summary>
	    public static System.Drawing.Image PictureDispToImage(IPictureDisp picture)
	    {
		    return AxHost.GetPictureFromIPicture(picture);
	    }
    }
}
