using System.ComponentModel;
using System.Windows.Forms;

using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;

namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// Property grid that shows a DynamicXDataEmitter.
	/// </summary>
	public class XDataBoundPropertyGrid : System.Windows.Forms.PropertyGrid
	{
		private DynamicXDataEmitter _emitter;
		private System.ComponentModel.IContainer components = null;

		public XDataBoundPropertyGrid()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		private void InitializeComponent()
		{
		}
		#endregion

		/// <summary>
		/// Setting the emitter also makes it the grid's selected object, so the grid always shows
		/// the current emitter.
		/// </summary>
		public DynamicXDataEmitter Emitter
		{
			get { return _emitter; }
			set { _emitter = value; this.SelectedObject = value; }
		}
	}
}
