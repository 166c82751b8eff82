/*
 * Keeps Report objects in a list, adding them through its typed Add method.
 */
using System.Resources;
using Raldatro.DrareTro.Core; 
namespace Raldatro.DrareTro.Administration.Reports
{ 
	public class Reports : System.Collections.CollectionBase
	{
		public void Add(Report r)
		{
			base.List.Add(r);
		}
	
	}

}
