/*
 * Lists user-manager choices, numbered 0 through 4 in declaration order.
 */
namespace ServerTestHarness
{
    public enum UserManagerChoiceEnum
    {
        /// <summary>
        /// Being zero, this is the value of an uninitialized field of this enum type.
        /// </summary>
        DrareTro = 0,
        NT,
        AD,
        AspNet,
        Facebook
    }
}
