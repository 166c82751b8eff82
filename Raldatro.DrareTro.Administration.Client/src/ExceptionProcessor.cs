using System;

using Raldatro.DrareTro.Administration.Client.Tree;

namespace Raldatro.DrareTro.Administration.Client
{
	public static class ExceptionProcessor
	{
		/// <summary>
		/// Exceptions from tree nodes are traced and shown in an error box: the node's title, then the message.
		/// </summary>
		public static void ProcessException(Exception ex, EnhancedTreeNode node)
		{
			MessageHandler.ShowError(string.Format("{0}: {1}", node.Title, ex.Message), ex);
		}
	}
}
