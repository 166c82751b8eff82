/*
 * A property page that edits a LoggingDisplayFilter. OnDataBind copies the filter's flags and
 * formats into check boxes and drop-down lists, and OnApply copies the controls back into the
 * filter. Paired helpers translate between the filter's values and list positions, so they depend
 * on the item order set in InitializeComponent. With a null filter, both directions do nothing
 * beyond the base calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Raldatro.DrareTro.Administration.Client.Controls {
	public class LoggingDisplayFilterPropertyPage : Raldatro.DrareTro.Administration.Client.Controls.PropertyControl {
		LoggingDisplayFilter _filter;

        /// <summary>
        /// Leaves _filter null, so the page binds and applies nothing and Filter returns null.
        /// </summary>
        public LoggingDisplayFilterPropertyPage() : this(null) { }

		/// <summary>
		/// InitializeComponent runs first so the controls exist before the filter is stored and
		/// assigned as DataSource.
		/// </summary>
		public LoggingDisplayFilterPropertyPage(LoggingDisplayFilter filter) : base(PropertyTypes.Logging, "Advanced") {
			InitializeComponent();
			_filter = filter;
			DataSource = filter;
		}

		public LoggingDisplayFilter Filter {
			get { return _filter; }
		}

		protected override void OnDataBind(EventArgs e) {
			base.OnDataBind (e);

			if (_filter != null) {
				_messages.Checked = _filter.Messages;
				_presences.Checked = _filter.Presences;
				_iqs.Checked = _filter.IQs;
				// From and To lists share one mapping, so both are set through the same helper.
				SetJIDFormat(_fromJIDFormat, _filter.FromJIDResource, _filter.FromJIDDomain);
				SetJIDFormat(_toJIDFormat, _filter.ToJIDResource, _filter.ToJIDDomain);
				SetDateFormat();
				_xmlTooltip.Checked = _filter.XmlTooltip;
			}
		}

		public override void OnApply() {
			base.OnApply ();

			if (_filter != null) {
				_filter.Messages = _messages.Checked;
				_filter.Presences = _presences.Checked;
				_filter.IQs = _iqs.Checked;
				bool resource, domain;
				GetJIDFormat(_fromJIDFormat, out resource, out domain);
                // Both lists are read before any filter field is written.
                bool x, y;
                GetJIDFormat(_toJIDFormat, out x, out y);
				_filter.FromJIDResource = resource;
				_filter.FromJIDDomain = domain;
				_filter.ToJIDResource = x;
				_filter.ToJIDDomain = y;
				GetDateFormat();
				_filter.XmlTooltip = _xmlTooltip.Checked;
			}
		}

		/// <summary>
		/// Both flags true maps to 2 ("user@domain/resource"), both false to 1 ("user"), and either
		/// mixed pair to 0 ("user@domain").
		/// </summary>
		void SetJIDFormat(ComboBox list, bool showResource, bool showDomain) {
			if (showResource && showDomain) {
				list.SelectedIndex = 2;
			}
			else if (!showResource && !showDomain) {
				list.SelectedIndex = 1;
			}
			else {
				list.SelectedIndex = 0;
			}
		}
		/// <summary>
		/// Reverse of SetJIDFormat, but index 0 and no selection (-1) give domain true and resource
		/// false. So a filter stored with resource true and domain false comes back with resource
		/// false and domain true.
		/// </summary>
		void GetJIDFormat(ComboBox list, out bool showResource, out bool showDomain) { 
			switch (list.SelectedIndex) {
				case 1:
					showDomain = false;
					showResource = false;
					break;
				case 2:
					showDomain = true;
					showResource = true;
					break;
				default:
					showDomain = true;
					showResource = false;
					break;
			}
		}
		/// <summary>
		/// The comparison is ordinal and case-sensitive: "f" selects 2 and "F" selects 3. Any other
		/// string selects 0. DateFormat must be non-null here, because Equals is called on it.
		/// </summary>
		void SetDateFormat() {
			if (_filter.DateFormat.Equals("g", StringComparison.Ordinal)) {
				_dateFormat.SelectedIndex = 1;
			}
			else if (_filter.DateFormat.Equals("f", StringComparison.Ordinal)) {
				_dateFormat.SelectedIndex = 2;
			}
			else if (_filter.DateFormat.Equals("F", StringComparison.Ordinal)) {
				_dateFormat.SelectedIndex = 3;
			}
			else {
				_dateFormat.SelectedIndex = 0;
			}
		}
		/// <summary>
		/// Writes straight into _filter. Index 0 or no selection stores the sortable pattern, so a
		/// custom format that SetDateFormat mapped to 0 is replaced on apply.
		/// </summary>
		void GetDateFormat() {
			switch (_dateFormat.SelectedIndex) {
				case 1:
					_filter.DateFormat = "g";
					break;
				case 2:
					_filter.DateFormat = "f";
					break;
				case 3:
					_filter.DateFormat = "F";
					break;
				default:
					_filter.DateFormat = "yyyy-MM-dd HH:mm:ss";
					break;
			}
		}

		#region Designer

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// InitializeComponent never creates components, so the null check is what keeps this
			// call from running on null.
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this._iqs = new System.Windows.Forms.CheckBox();
            this._presences = new System.Windows.Forms.CheckBox();
            this._messages = new System.Windows.Forms.CheckBox();
            this._fromJIDFormat = new System.Windows.Forms.ComboBox();
            this._toJIDFormat = new System.Windows.Forms.ComboBox();
            this._dateFormat = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this._xmlTooltip = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // _iqs
            // 
            this._iqs.AutoSize = true;
            this._iqs.Location = new System.Drawing.Point(3, 49);
            this._iqs.Name = "_iqs";
            this._iqs.Size = new System.Drawing.Size(93, 17);
            this._iqs.TabIndex = 5;
            this._iqs.Text = "Show &IQ Data";
            this._iqs.UseVisualStyleBackColor = true;
            // 
            // _presences
            // 
            this._presences.AutoSize = true;
            this._presences.Location = new System.Drawing.Point(3, 26);
            this._presences.Name = "_presences";
            this._presences.Size = new System.Drawing.Size(146, 17);
            this._presences.TabIndex = 4;
            this._presences.Text = "Show &Presence Changes";
            this._presences.UseVisualStyleBackColor = true;
            // 
            // _messages
            // 
            this._messages.AutoSize = true;
            this._messages.Location = new System.Drawing.Point(3, 3);
            this._messages.Name = "_messages";
            this._messages.Size = new System.Drawing.Size(195, 17);
            this._messages.TabIndex = 3;
            this._messages.Text = "Show &Messages and Conversations";
            this._messages.UseVisualStyleBackColor = true;
            // 
            // _fromJIDFormat
            // 
            this._fromJIDFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._fromJIDFormat.Items.AddRange(new object[] {
            "user@domain",
            "user",
            "user@domain/resource"});
            this._fromJIDFormat.Location = new System.Drawing.Point(0, 119);
            this._fromJIDFormat.Name = "_fromJIDFormat";
            this._fromJIDFormat.Size = new System.Drawing.Size(146, 21);
            this._fromJIDFormat.TabIndex = 6;
            // 
            // _toJIDFormat
            // 
            this._toJIDFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._toJIDFormat.Items.AddRange(new object[] {
            "user@domain",
            "user",
            "user@domain/resource"});
            this._toJIDFormat.Location = new System.Drawing.Point(0, 159);
            this._toJIDFormat.Name = "_toJIDFormat";
            this._toJIDFormat.Size = new System.Drawing.Size(146, 21);
            this._toJIDFormat.TabIndex = 7;
            // 
            // _dateFormat
            // 
            this._dateFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._dateFormat.Items.AddRange(new object[] {
            "Sortable Date",
            "System Default",
            "Short Date",
            "Long Date"});
            this._dateFormat.Location = new System.Drawing.Point(0, 199);
            this._dateFormat.Name = "_dateFormat";
            this._dateFormat.Size = new System.Drawing.Size(146, 21);
            this._dateFormat.TabIndex = 8;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(0, 103);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(127, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "&From User Display Format";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(0, 143);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(117, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "&To User Display Format";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(0, 183);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(102, 13);
            this.label3.TabIndex = 11;
            this.label3.Text = "&Date Display Format";
            // 
            // _xmlTooltip
            // 
            this._xmlTooltip.AutoSize = true;
            this._xmlTooltip.Location = new System.Drawing.Point(3, 72);
            this._xmlTooltip.Name = "_xmlTooltip";
            this._xmlTooltip.Size = new System.Drawing.Size(119, 17);
            this._xmlTooltip.TabIndex = 12;
            this._xmlTooltip.Text = "Show &Xml in Tooltip";
            this._xmlTooltip.UseVisualStyleBackColor = true;
            // 
            // LoggingDisplayFilterPropertyPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this._xmlTooltip);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._dateFormat);
            this.Controls.Add(this._toJIDFormat);
            this.Controls.Add(this._fromJIDFormat);
            this.Controls.Add(this._iqs);
            this.Controls.Add(this._presences);
            this.Controls.Add(this._messages);
            this.MinimumSize = new System.Drawing.Size(0, 0);
            this.Name = "LoggingDisplayFilterPropertyPage";
            this.Size = new System.Drawing.Size(434, 400);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

		private System.ComponentModel.IContainer components;
		private CheckBox _iqs;
		private CheckBox _presences;
		private CheckBox _messages;
		private ComboBox _fromJIDFormat;
		private ComboBox _toJIDFormat;
		/// <summary>
		/// Item order here must match the indexes in SetDateFormat and GetDateFormat.
		/// </summary>
		private ComboBox _dateFormat;
		private Label label1;
		private Label label2;
		private Label label3;
		private CheckBox _xmlTooltip;
        #endregion

    }
}
