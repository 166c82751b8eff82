using System;

using Raldatro.DrareTro.Administration.Client.Tree;

namespace Raldatro.DrareTro.Administration.Client
{
	public static class ExceptionProcessor
	{
		/// <summary>
		/// Exceptions from tree nodes are accepted here and dropped: nothing is shown or traced.
		/// </summary>
		public static void ProcessException(Exception ex, EnhancedTreeNode node)
		{
		}
	}
}
