using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Roster {
  #region RosterResponse

  /// <summary>
  /// Roster result that carries the whole item list inside the query.
  /// </summary>
  public sealed class RosterResponse : IQResultPacket {

    #region Constructors

    public RosterResponse() : base( JABBER_IQ_ROSTER_NS ) {
      this._items = new RosterItems();
    }//Constructor

    /// <summary>
    /// Create a new RosterResponse object.
    /// </summary>
    /// <param name="items"></param>
    public RosterResponse( RosterItems items) : this() {
      // The given collection replaces the one from this(); passing null makes GetProperties and
      // SetProperties throw.
      this._items = items;
    }//Constructor

    /// <summary>
    /// Construct a new RosterResponse object.
    /// </summary>
    /// <param name="PacketID"></param>
    /// <param name="SocketID"></param>
    public RosterResponse(string PacketID, long SocketID) : this() {
      this.ID = PacketID;
      this.SocketID = SocketID;
    }//Constructor

    /// <summary>
    /// Create a new RosterResponse object.
    /// </summary>
    /// <param name="items">The roster item collection.</param>
    /// <param name="PacketID"></param>
    /// <param name="SocketID"></param>
    public RosterResponse( RosterItems items, string PacketID, long SocketID ) : this(items) {
      this.ID = PacketID;
      this.SocketID = SocketID;
    }//Constructor

    #endregion

    #region Methods
    #region Public Methods
    public override Packet CreateInstance() {
      return new RosterResponse();
    }//CreateInstance

    public override void GetProperties(System.Xml.XmlNode properties) {
      base.GetProperties (properties);

      // Items are written after the base class has built the iq envelope.
      Items.GetProperties(properties);
    }

    public override void SetProperties(System.Xml.XmlNode properties) {
      base.SetProperties (properties);
      // Parsing the items adds to the current collection; this method does not clear it first.
      this.Items.SetProperties(properties);
    }

    #endregion
    #endregion

    #region Properties
    
    public RosterItems Items {
      [System.Diagnostics.DebuggerStepThrough]
      get {
        return this._items;
      }//get
    }//Items

    #endregion

    #region Private Data Members

    private RosterItems _items;

    #endregion

  }//RosterResponse

  #endregion

}//namespace Raldatro.DrareTro.Core.IQ.Roster
