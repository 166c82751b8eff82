/*
 * Pairs a string body with an HTTPHeader that is created with each packet and can be changed but
 * never replaced.
 */
using System.Xml.XPath; 
using System.Xml.Xsl; 
using Raldatro.Trace; 

namespace Raldatro.DrareTro.Base.HTTP
{
    public class HTTPPacket
    {
        private HTTPHeader _header = new HTTPHeader();
        private string _body;

        public string Body
        {
            get { return _body; }
            set { _body = value; }
        }

        public HTTPHeader Header
        {
            get { return _header; }
        }
    }
}
