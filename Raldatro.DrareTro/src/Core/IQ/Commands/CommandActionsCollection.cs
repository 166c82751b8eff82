using System.Collections;

namespace Raldatro.DrareTro.Core.IQ.Commands
{
    /// <summary>
    /// Container for Available command actions.
    /// </summary>
    public class CommandActionsCollection : ArrayList
    {
        /// <summary>
        /// Add a string command description.
        /// </summary>
        /// <param name="actionName"></param>
        public void Add(string actionName)
        {
            // Duplicate names are ignored; the Add overload taking object on the base ArrayList
            // does not check for them.
            if(!this.Contains(actionName))
            {
                base.Add(actionName);
            }
        }
    }
}
