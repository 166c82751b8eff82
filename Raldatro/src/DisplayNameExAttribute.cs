using System;
using System.ComponentModel;

namespace Raldatro
{
    /// <summary>
    /// This allows you to specify a better name to identify a member in a display
    /// than the actual member name. The attribute is generally used in an Enum.
    /// Example usage:
    /// 
    /// enum Foo
    /// {
    ///    [DisplayNameEx("Running a long procedure can be fun.")]
    ///    RunLongProc,
    ///    [DisplayNameEx("Take out the trash.")]
    ///    IsTrashRetrieved
    /// }
    /// 
    /// The name you provide will be displayed instead of the actual member (enum) name.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class DisplayNameExAttribute : DisplayNameAttribute
    {
        #region Constructors

        /// <summary>
        /// The text is what display code reads instead of the member name; an enum member without
        /// it shows its own name.
        /// </summary>
        public DisplayNameExAttribute(string text)
            : base(text)
        {
        }

        #endregion
    }
}
