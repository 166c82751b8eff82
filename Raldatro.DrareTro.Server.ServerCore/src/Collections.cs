/*
 * Declares an empty class with only a parameterless constructor and no other members.
 */
namespace Raldatro.DrareTro.Server.ServerCore
{
	public class Collections 
	{
		/* ------------------------------------ 
		 * |	  Constructors			      |
		 * ------------------------------------
		 */	
		public Collections()
		{
		}
	}
}
