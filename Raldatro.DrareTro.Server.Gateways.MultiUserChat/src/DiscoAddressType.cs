using System;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
  /// <summary>
  /// The Type of a particular entity's address
  /// </summary>
  public enum DiscoAddressType
  { 
    /// <summary>
    /// The member order sets the implicit values (Service is 0 through None at 3), so reordering
    /// changes any stored or compared integer value.
    /// </summary>
    Service,
    Chatroom,
    Occupant,
    None
  };
}
