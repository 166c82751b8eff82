/*
 * Shows the object produced by a DynamicXDataEmitter in a PropertyGrid as a Filter property page,
 * so its properties can be edited in place. The emitter is stored at construction, and the grid
 * only gets its selected object when the base class raises data binding.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Raldatro.DrareTro.Administration.Client.Controls {
  public class FilterPropertyPage : PropertyControl {
    /// <summary>
    /// Source of the edited object; when it is null, binding leaves the grid's selection as it was.
    /// </summary>
    private DynamicXDataEmitter _emitter;
    #region Designer
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    private System.Windows.Forms.PropertyGrid FilterPropertyGrid;


    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion

    #region Code

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.FilterPropertyGrid = new System.Windows.Forms.PropertyGrid();
      this.SuspendLayout();
      // 
      // FilterPropertyGrid
      // 
      this.FilterPropertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
      | System.Windows.Forms.AnchorStyles.Left)
      | System.Windows.Forms.AnchorStyles.Right)));
      this.FilterPropertyGrid.Location = new System.Drawing.Point(3, 3);
      this.FilterPropertyGrid.Name = "FilterPropertyGrid";
      this.FilterPropertyGrid.Size = new System.Drawing.Size(384, 394);
      this.FilterPropertyGrid.TabIndex = 0;

      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.FilterPropertyGrid);
      this.MinimumSize = new System.Drawing.Size(0, 0);
      this.Name = "FilterPropertyPage";
      this.ResumeLayout(false);

    }
    #endregion

    #region Constructors

    /// <summary>
    /// Uses "General" as the page title when none is given.
    /// </summary>
    public FilterPropertyPage(DynamicXDataEmitter filterSource)
      : this(filterSource, "General") { 
    }

    public FilterPropertyPage(DynamicXDataEmitter filterSource, string title) : base(PropertyTypes.Filter) {
      InitializeComponent();
      Title = title;
      _emitter = filterSource;
    }
    #endregion

    protected override void OnDataBind(EventArgs e) {
      base.OnDataBind(e);

      if (_emitter != null) {
        // Instance is read on every bind, so a rebind shows whatever object the emitter holds at
        // that moment.
        FilterPropertyGrid.SelectedObject = _emitter.Instance;
      }
    }

    #endregion
  }
}
