/*
 * Node kinds. Unknown is the zero value, so an unset node type reads Unknown.
 */
namespace Raldatro.DrareTro.Core
{
	public enum NodeType
	{
		Unknown,
		Leaf,
		Collection
	}
}
