using System;
using System.ComponentModel;
using System.Windows.Forms;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using System.Diagnostics;

namespace Raldatro.DrareTro.Administration
{
	public partial class XDataRichDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.Button btnCancel;
        internal System.Windows.Forms.Button btnOK;
		internal Raldatro.DrareTro.Administration.XDataBoundTabControl XDataBoundTabControl1;
		internal System.Windows.Forms.Button btnApply;

		/// <summary>
		/// Handlers take the ApplyXDataFormEventHandler signature. An event with no subscribers is
		/// null, so raising it needs a null check first.
		/// </summary>
		public delegate void ApplyXDataFormEventHandler(object sender, DataForm form);

		public event ApplyXDataFormEventHandler ApplyXDataForm;

		public XDataRichDialog(DataForm dForm, string title, Session cnn)
		{
			
		}

		/// <summary>
		/// The disposing flag is true when called from Dispose() and false from the finalizer.
		/// Managed components should only be released when it is true.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// <exclude/>
		/// </summary>
		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			
		}
		
		public DataForm XDataForm 
		{ 
			get { return null; } 
		}

		private void btnApply_Click(object sender, System.EventArgs e)
		{
			
		}
	}
}
