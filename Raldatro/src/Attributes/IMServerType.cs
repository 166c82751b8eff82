namespace Raldatro.Attributes
{
    /// <summary>
    /// Specifies the various known types of IM servers.
    /// </summary>
    public enum IMServerType
    {
        /// <summary>
        /// IM Server type is unspecified.
        /// SLOW authentication will be used.
        /// </summary>
        None,

        /// <summary>
        /// The IM server is a Custom Application Profile and requires server specific processing.
        /// </summary>
        Custom,

        /// <summary>
        /// Raldatro IM Connector for XMPP.
        /// </summary>
        XMPP,
        
        /// <summary>
        /// This item is obsolecent. It will be removed in subsequent releases.
        /// </summary>
        Jabber,
        
        /// <summary>
        /// PubSub and MUC
        /// </summary>
        MUC,

        /// <summary>
        /// Enum members are numbered by position, so inserting or reordering entries changes the
        /// values of every later member, including the retired ones kept below.
        /// </summary>
        PubSub,
        
        //Note: Don't remove the existing values below from this enumeration. 

        /// <summary>
        /// Formerly Raldatro.IM.Services.Au. Do not use it.
        /// </summary>
        DrareTroAD,

        /// <summary>
        /// Formerly Raldatro.IM.Services.Raldatro. Do not use it.
        /// </summary>
        DrareTroLDAP,
        
        /// <summary>
        /// Formerly  Raldatro.IM.Services.Re. Do not use it.
        /// </summary>
        DraretroDrareTro,

        /// <summary>
        /// IM Server is not controled by IM Connector
        /// </summary>
        External
    }
}
