using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
  /// <summary>
  /// http://xmpp.org/extensions/xep-0045.html#grantowner
  /// </summary>
  /// <example>
  /// <iq from='bard@shakespeare.lit/Globe' to='coven@chat.shakespeare.lit' id='dg42v34s1' type='get'>
  ///   <query xmlns='http://jabber.org/protocol/muc#admin'>
  ///     <item affiliation='owner'/>
  ///   </query>
  /// </iq>
  /// </example>
  public class OwnerListRequest : AdminGetRequest
  {
    /// <summary>
    /// Default constrctor.
    /// </summary>
    public OwnerListRequest()
      : base()
    {
      // A single item with affiliation owner is what asks the room for its owner list.
      AdminItem item = new AdminItem();
      item.Affiliation = MUCAffiliationEnum.owner;
      this.Items.Add (item);
    }

    public OwnerListRequest(JabberID toJID)
      : this ()
    {
      // Chaining to this() means every instance carries the owner item.
      this.To = toJID;
    }
  }
}
