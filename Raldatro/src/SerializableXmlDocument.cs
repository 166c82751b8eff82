using System;
using System.Xml;
using System.IO;
using System.Runtime.Serialization;

namespace Raldatro
{
    [Serializable()]
    public class SerializableXmlDocument : XmlDocument, ISerializable
    {

        /// <summary>
        /// Constructor for the SerializableXmlDocument class.
        /// </summary>
        /// <param name="xmlDoc">XmlDocument passed in from calling assembly</param>
        public SerializableXmlDocument(XmlDocument xmlDoc)
        {
            SetXmlDoc(xmlDoc);
        }
        public SerializableXmlDocument()
        {
            this.SetXmlDoc(null);
        }


        /// <summary>
        /// Constructor to deserialize stream
        /// </summary>
        /// <param name="info">SerializationInfo from serialization service</param>
        /// <param name="context">Context referring to source of serialization.</param>
        protected SerializableXmlDocument(SerializationInfo info, StreamingContext context)
        {

            XmlDocument serializedReports = null;

            //get the serialized object(s) from the parameter
            MemoryStream serializedStream = (MemoryStream)info.GetValue("MemoryStreamDoc", typeof(MemoryStream));
            // The stream is read back at position 0 because the saved stream's position is left at
            // its end; without the seek, Load would start past the data. Note the seek runs before
            // the null check below.
            serializedStream.Seek(0, SeekOrigin.Begin);

            //load the xml document again
            if (serializedStream != null && serializedStream.Length > 0)
            {
                serializedReports = new XmlDocument();
                // A null resolver stops Load from fetching external DTDs or entities named in the
                // serialized content.
                serializedReports.XmlResolver = null;
                serializedReports.Load(serializedStream);
            }

            this.SetXmlDoc(serializedReports);
        }

        private void SetXmlDoc(XmlDocument xmlDoc)
        {
            if(xmlDoc != null && xmlDoc.DocumentElement != null)
            {
                // ImportNode copies the root element and all its descendants into this document,
                // so the passed document stays unchanged and later edits to it are not seen here.
                this.AppendChild(ImportNode(xmlDoc.DocumentElement,true));

            }
            else
            {
                // An empty "CustomData" root stands in when there is no document or it has no root
                // element, so DocumentElement is never null afterwards.
                XmlNode node = this.CreateElement("CustomData");
                this.AppendChild(node);
            }				
        }


        #region ISerializable Members

        /// <summary>
        /// Serialization method
        /// </summary>
        /// <param name="info">SerializationInfo from serialization service</param>
        /// <param name="context">Context referring to source of serialization.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            //create a memory stream to contain the XML content
            MemoryStream serializedStream = new MemoryStream();

            //save the xmldocument to the memory stream
            this.Save(serializedStream);

            //add the memory stream to the SerializationInfo object
            info.AddValue("MemoryStreamDoc", serializedStream);
        }

        #endregion


    }
}
