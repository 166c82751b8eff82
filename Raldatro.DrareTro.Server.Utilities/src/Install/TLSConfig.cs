/*
 * Serializable settings for one domain's StartTLS entry: a StartTLSConfig plus flags for
 * generating a certificate and password, overwriting, and copying to the server directory.
 * PostInstallCommand reads Config to write StartTLS elements and the TLS listener.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Server.ServerCore.Configuration;

namespace Raldatro.DrareTro.Server.Utilities.Install
{

    /// <summary>
    /// </summary>
    [Serializable]
    public class TLSConfig
    {
        /// <summary>
        /// Only CopyToServerDirectory starts false; the other three flags start true whichever
        /// constructor runs.
        /// </summary>
        private bool _copyToServerDirectory;
        private bool _overwrite = true;
        private bool _generatePassword = true;
        private bool _generateCert = true;
        private StartTLSConfig _config = new StartTLSConfig();

        /// <summary>
        /// </summary>
        public TLSConfig()
        {
        }

        /// <summary>
        /// </summary>
        /// <param name="domain"></param>
        public TLSConfig(string domain)
        {
            // A new domain entry starts with TLS enabled for client connections and disabled for
            // server-to-server.
            _config.Domain = domain;
            _config.EnabledForC2S = true;
            _config.EnabledForS2S = false;
        }

        /// <summary>
        /// </summary>
        public TLSConfig(XmlElement configEle)
        {
            // Loads the StartTLS settings from an existing element; the flags keep their defaults.
            _config.SetProperties(configEle);
        }

        /// <summary>
        /// </summary>
        public bool GenerateCertificate
        {
            get { return _generateCert; }
            set { _generateCert = value; }
        }

        /// <summary>
        /// </summary>
        public bool Overwrite
        {
            get { return _overwrite; }
            set { _overwrite = value; }
        }
        /// <summary>
        /// </summary>
        public bool CopyToServerDirectory
        {
            get { return _copyToServerDirectory; }
            set { _copyToServerDirectory = value; }
        }
        /// <summary>
        /// </summary>
        public bool GeneratePassword
        {
            get { return _generatePassword; }
            set { _generatePassword = value; }
        }
        /// <summary>
        /// </summary>
        public StartTLSConfig Config
        {
            get { return _config; }
            set { _config = value; }
        }
    }
}
