/*
 * Carries an optional System.Data.DataSet inside the command element of a command response, next
 * to whatever the base response writes there. GetProperties serializes it after the base fields in
 * one of two forms: plain DataSet XML, or, when Compressed is set, gzip-compressed XML with an
 * inline schema encoded in base64. SetProperties reads either form back and sets Compressed from
 * the packet. Before any incoming XML reaches DataSet.ReadXml, CheckDataSetTypes scans it for
 * column type names and throws InvalidDataException on any type outside a fixed list. MatchesXML
 * returns false for every document.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Xml;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration
{
    [AsynchronousPacket(typeof(ExecuteCommandResponse))]
    public class DatasetEnabledCommandResponse : ExecuteCommandResponse
    {
        /// <summary>
        /// Null when the packet carried no dataset or none was given.
        /// </summary>
        private DataSet _dataset;
        /// <summary>
        /// Chooses the encoding on write; on read it is set from the packet's compressed element.
        /// </summary>
        private bool _compressed;

        public DatasetEnabledCommandResponse()
            : base()
        {
        }

        public DatasetEnabledCommandResponse(String node, JabberID To, JabberID From, CommandStatusAttributeEnum status)
            : base(node, To, From, status) { }

        public DatasetEnabledCommandResponse(String node, JabberID To, JabberID From, CommandStatusAttributeEnum status, DataSet ds)
            : base(node, To, From, status)
        {
            _dataset = ds;
        }

        public DatasetEnabledCommandResponse(ExecuteCommandRequest req, CommandStatusAttributeEnum status)
            : base(req, status) { }

        public DatasetEnabledCommandResponse(ExecuteCommandRequest req, CommandStatusAttributeEnum status, DataSet ds)
            : base(req, status)
        {
            _dataset = ds;
        }

        public DataSet Dataset
        {
            get { return _dataset; }
            set { _dataset = value; }
        }

        public Boolean Compressed
        {
            get { return _compressed; }
            set { _compressed = value; }
        }

        public override Boolean MatchesXML(XmlDocument XML)
        {
            return false;
        }

        /// <summary>
        /// The base reads its own fields first, and this method then reads only the dataset and
        /// compressed children of iq/command. A missing command element leaves both fields
        /// unchanged. A missing iq element makes the second indexer run on null and throw
        /// NullReferenceException.
        /// </summary>
        public override void SetProperties(XmlNode properties)
        {
            XmlNode compressedNode, datasetNode;

            base.SetProperties(properties);
            properties = properties["iq"]["command"];

            if (properties != null)
            {
                compressedNode = properties.SelectSingleNode("compressed");
                // Only the exact lowercase text "true", which GetProperties writes, counts as
                // compressed: "True" or an empty element both read as uncompressed.
                _compressed = (compressedNode != null && compressedNode.InnerText + "" == "true");

                datasetNode = properties.SelectSingleNode("dataset");
                // Replaced by null below when no dataset is present (the writer leaves the
                // element empty then).
                _dataset = new DataSet();

                if (datasetNode != null && datasetNode.HasChildNodes)
                {
                    if (_compressed)
                    {
                        // Mirrors the Locale the writer sets before compressing.
                        _dataset.Locale = System.Globalization.CultureInfo.InvariantCulture;

                        String encodedData = datasetNode.InnerText;
                        // Text that is not valid base64 throws FormatException here, before any
                        // decompression.
                        Byte[] gzipData = System.Convert.FromBase64String(encodedData);

                        Stream s = new GZipStream(new MemoryStream(gzipData), CompressionMode.Decompress);

                        XmlReaderSettings settings = new XmlReaderSettings();
                        // With DTDs prohibited and no resolver, a document carrying a DTD throws
                        // XmlException instead of being expanded, and no external resource is
                        // fetched.
                        settings.DtdProcessing = DtdProcessing.Prohibit;
                        settings.XmlResolver = null;

                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(XmlReader.Create(s, settings));
                        // The whole decompressed document is checked before ReadXml, so a rejected
                        // type stops the load while the dataset is still empty.
                        CheckDataSetTypes(doc);

                        // ReadSchema takes table and column definitions from the inline schema
                        // that WriteSchema put in, so column types come back as written.
                        _dataset.ReadXml(new XmlNodeReader(doc), XmlReadMode.ReadSchema);
                    }
                    else
                    {
                        // The plain form holds the DataSet XML as the first element child. Auto
                        // mode uses an inline schema when one is present and otherwise infers one
                        // from the data.
                        XmlNode dataNode = datasetNode.SelectSingleNode("*");
                        CheckDataSetTypes(dataNode);
                        _dataset.ReadXml(new XmlNodeReader(dataNode), XmlReadMode.Auto);
                    }
                }
                else
                    _dataset = null;
            }
        }

        /// <summary>
        /// Collects every msdata DataType or InstanceType attribute on the root and its
        /// descendants, then resolves each value with Type.GetType without throwing on unknown
        /// names. A name passes when it resolves and its TypeCode is not Object, which covers
        /// primitives, String, Decimal, DateTime and enums. It also passes when it is Object, Guid,
        /// TimeSpan, DateTimeOffset, Byte[] or a System.Data.SqlTypes type. For example,
        /// System.Int32 passes, System.Collections.ArrayList has TypeCode.Object and is rejected,
        /// and an unresolvable name gives null and is rejected. A null root passes unchecked.
        /// </summary>
        private static void CheckDataSetTypes(XmlNode root)
        {
            if (root == null)
                return;

            XmlNodeList typeAttributes = root.SelectNodes("descendant-or-self::*/@*[namespace-uri()='urn:schemas-microsoft-com:xml-msdata' and (local-name()='DataType' or local-name()='InstanceType')]");
            foreach (XmlNode attr in typeAttributes)
            {
                Type t = Type.GetType(attr.Value, false);
                bool allowed = t != null &&
                    (Type.GetTypeCode(t) != TypeCode.Object || t == typeof(Object) || t == typeof(Guid) ||
                     t == typeof(TimeSpan) || t == typeof(DateTimeOffset) || t == typeof(Byte[]) ||
                     t.Namespace == "System.Data.SqlTypes");
                if (!allowed)
                    throw new InvalidDataException("Unsupported data set column type: " + attr.Value);
            }
        }

        /// <summary>
        /// Both elements are appended on every call, after the base fields. With no dataset they
        /// stay empty, which SetProperties reads back as a null dataset; compressed stays empty
        /// unless the compressed form was written.
        /// </summary>
        public override void GetProperties(XmlNode properties)
        {
            XmlNode _compressedNode, _datasetNode;

            base.GetProperties(properties);
            properties = properties["iq"]["command"];

            if (properties != null)
            {
                _datasetNode = properties.OwnerDocument.CreateNode(XmlNodeType.Element, "dataset", "");
                properties.AppendChild(_datasetNode);
				
                _compressedNode = properties.OwnerDocument.CreateNode(XmlNodeType.Element, "compressed", "");
                properties.AppendChild(_compressedNode);

                if (_dataset != null)
                {
                    // With Compressed unset, GetXml writes the data without a schema, so the
                    // reader's Auto mode infers table and column types from the data alone.
                    if (_compressed)
                    {
                        // Sets the Locale on the caller's DataSet itself, so it stays changed
                        // after sending.
                        _dataset.Locale = System.Globalization.CultureInfo.InvariantCulture;

                        MemoryStream ms = new MemoryStream();
                        Stream s = new GZipStream(ms, CompressionMode.Compress);

                        _dataset.WriteXml(s, XmlWriteMode.WriteSchema);
                        // Closing the gzip stream writes its final block, and ToArray before this
                        // would return truncated data. ToArray still works on the MemoryStream
                        // after the close.
                        s.Close();

                        // Base64 text has no markup characters, so assigning it through InnerXml
                        // yields a single text node.
                        _datasetNode.InnerXml = System.Convert.ToBase64String(ms.ToArray());

                        _compressedNode.InnerText = "true";
                    }
                    else
                        _datasetNode.InnerXml = _dataset.GetXml();
                }
            }
        }
    }
}
