#region Using Directives


#endregion

namespace Raldatro.DrareTro.Core.IQ
{
	/// <summary>
	/// An iq packet with the type attribute set to &quot;error&quot;.
    /// 
    /// This type must include a child element qualified by the default namespace that provides details about block the error condition
    /// For more information about the content of this element, see &lt;http://www.xmpp.org/extensions/xep-0086.html&gt;.
	/// </summary>
	public abstract class IQErrorPacket : IQPacket
	{

		#region Constructors

        /// <summary>
        /// Ctor.
        /// </summary>
        public IQErrorPacket()
            :
            base(IQTypeEnum.error)
        { }

		#endregion

    }

}
