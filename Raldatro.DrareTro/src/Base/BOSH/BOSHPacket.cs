/*
 * Holds the attributes of one BOSH request or response as plain fields, on top of the HTTP header
 * and body that HTTPPacket supplies. Each attribute is stored exactly as the string it was given,
 * with no parsing or range checks, and stays null until assigned. The raw bytes can be reached
 * through either the RawContent property or the GetRawContent/SetRawContent pair. All three read
 * and write the same field.
 */
using System;

namespace Raldatro.DrareTro.Base.BOSH
{
    public class BOSHPacket : HTTP.HTTPPacket
    {
        string _ack;
        string _authId;
        string _condition;
        string _content;
        string _from;
        string _hold;
        string _key;
        string _inactivity;
        /// <summary>
        /// Stores the caller's array reference itself rather than a copy, so later changes to that
        /// array show through this packet and through every accessor.
        /// </summary>
        byte[] _rawContent;
        string _rid;
        string _route;
        string _sid;
        string _to;
        string _type;
        string _ver;
        string _wait;
        string _secure;
        string _xmlLang;
        string _xmppRestart;

        /// <summary>
        /// Holds the enum's zero value until BoshPacketType is assigned.
        /// </summary>
        BOSHPacketType _boshPacketType;

        /// <summary>
        /// Returns the same array reference that RawContent returns, or null if nothing was stored.
        /// </summary>
        public void GetRawContent(out byte[] rawContent)
        {
            rawContent = this._rawContent;
        }

        /// <summary>
        /// The ref modifier has no effect on the caller's variable, because the method only reads
        /// it. The reference is stored just as RawContent's setter would store it.
        /// </summary>
        public void SetRawContent(ref byte[] rawContent)
        {
            this._rawContent = rawContent;
        }

        public string Ack
        {
            get { return _ack; }
            set { _ack = value; }
        }

        public string AuthId
        {
            get { return _authId; }
            set { _authId = value; }
        }

        public BOSHPacketType BoshPacketType
        {
            get { return _boshPacketType; }
            set { _boshPacketType = value; }
        }

        public string Condition
        {
            get { return _condition; }
            set { _condition = value; }
        }

        public string Content
        {
            get { return _content; }
            set { _content = value; }
        }

        public string From
        {
            get { return _from; }
            set { _from = value; }
        }

        public string Hold
        {
            get { return _hold; }
            set { _hold = value; }
        }

        public string Inactivity
        {
            get { return _inactivity; }
            set { _inactivity = value; }
        }

        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public byte[] RawContent
        {
            get { return _rawContent; }
            set { _rawContent = value; }
        }

        public string RID
        {
            get { return _rid; }
            set { _rid = value; }
        }

        public string Route
        {
            get { return _route; }
            set { _route = value; }
        }
        public string Secure
        {
            get { return _secure; }
            set { _secure = value; }
        }

        public string SID
        {
            get { return _sid; }
            set { _sid = value; }
        }

        public string To
        {
            get { return _to; }
            set { _to = value; }
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string Ver
        {
            get { return _ver; }
            set { _ver = value; }
        }

        public string Wait
        {
            get { return _wait; }
            set { _wait = value; }
        }

        public string XmlLang
        {
            get { return _xmlLang; }
            set { _xmlLang = value; }
        }

        public string XmppRestart
        {
            get { return _xmppRestart; }
            set { _xmppRestart = value; }
        }
    }
}
