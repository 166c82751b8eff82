using System.Resources;
using Raldatro.DrareTro.Core; 
namespace Raldatro.DrareTro.Administration.Reports
{ 
	/// <summary>
	/// Untyped collection of reports; Add takes only Report objects.
	/// </summary>
	public class Reports : System.Collections.CollectionBase
	{
		public Reports()
		{
		}

		/// <summary>
		/// One report per row of the named table of a command's result.
		/// </summary>
		public Reports(ReportsFactory factory, System.Data.DataSet ds, string tableName, string command, string nameColumn, Raldatro.DrareTro.Base.JabberID nodeAddress)
		{
			foreach (System.Data.DataRow row in ds.Tables[tableName].Rows)
				this.Add(new Report(System.Convert.ToString(row[nameColumn]), System.Convert.ToString(row[nameColumn]), factory));
		}

		public void Add(Report r)
		{
			base.List.Add(r);
		}
	
	}

}
