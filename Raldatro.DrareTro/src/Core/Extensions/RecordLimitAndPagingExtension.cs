/*
 * Carries record-limit and paging values into and out of packet XML as a "limit" element in the
 * "draretro:limits" namespace. PostGetProperties writes the three counts as attributes on an
 * element it gets or creates. PostSetProperties zeroes them through Reset and then reads them
 * back. ContainedInXML reports whether any such element is present in a document. The public
 * setters reject negative values, while the constructors store their arguments as given.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions {
    /// <summary>
    /// Adds a "limit" element in the "draretro:limits" namespace that carries a maximum record
    /// count, a page size and a page number.
    /// </summary>
    public class RecordLimitAndPagingExtension : PacketExtension {

        /// <summary>
        /// Shared message for the three property setters, each of which throws ArgumentException
        /// with it when given a negative value.
        /// </summary>
        private const string GT_0 = "Value must be greater than or equal to 0";
        public const string NODE_NAME = "limit";
        private int _maxRecords;
        private int _pageNumber;
        private int _pageSize;

        public RecordLimitAndPagingExtension() {
        }

        /// <summary>
        /// Only the record cap is set here; page size and page number keep their default of 0.
        /// </summary>
        public RecordLimitAndPagingExtension(int maxRecords) {
            _maxRecords = maxRecords;
        }

        /// <summary>
        /// Page number starts at 1 here, so new RecordLimitAndPagingExtension(50, 10) describes the
        /// first page of 10 out of at most 50 records.
        /// </summary>
        public RecordLimitAndPagingExtension(int maxRecords, int pageSize) {
            _maxRecords = maxRecords;
            _pageSize = pageSize;
            _pageNumber = 1;
        }

        public RecordLimitAndPagingExtension(int maxRecords, int pageSize, int pageNumber) {
            _maxRecords = maxRecords;
            _pageSize = pageSize;
            _pageNumber = pageNumber;
        }

        public override object Clone() {
            // Copies the three counts and Priority into a fresh instance through the
            // three-argument constructor.
            return new RecordLimitAndPagingExtension(_maxRecords, _pageSize, _pageNumber) {Priority = Priority};
        }

        public override bool ContainedInXML(XmlDocument packetXML) {
            // Searches every element named "limit" at any depth and returns true at the first one
            // whose namespace is "draretro:limits"; elements of that name in other namespaces are
            // skipped.
            XmlNodeList nodeList = packetXML.GetElementsByTagName(NODE_NAME);
            int len = nodeList.Count;
            for (int i = 0; i < len; i++) {
                if (nodeList[i].NamespaceURI.Equals("draretro:limits")) {
                    return true;
                }
            }
            return false;
        }

        public override PacketExtension CreateInstance() {
            return new RecordLimitAndPagingExtension();
        }

        public override void PostGetProperties(XmlNode properties) {
            if (properties.FirstChild != null) {
                XmlElement limit = null;
                // For an "iq" root the limit element goes inside the iq's first child rather than
                // on the iq itself, and nothing is written when the iq has no children.
                if (properties.FirstChild.Name.Equals("iq")) {
                    if (properties.FirstChild != null && properties.FirstChild.FirstChild != null) {
                        limit = ((XmlElement) properties.FirstChild.FirstChild).GetCreateElement(NODE_NAME, "draretro:limits", true, false);
                    }
                }
                else if (properties.FirstChild != null) {
                    limit = ((XmlElement) properties.FirstChild).GetCreateElement(NODE_NAME, "draretro:limits", true, false);
                }

                if (limit != null) {
                    limit.SetAttribute("max", _maxRecords.ToString());
                    limit.SetAttribute("pagesize", _pageSize.ToString());
                    limit.SetAttribute("pagenumber", _pageNumber.ToString());
                }
            }
        }

        public override void PostSetProperties(XmlNode properties) {
            // Zeroing first means all three counts read as 0 when no limit element is found,
            // instead of keeping values from an earlier parse or constructor.
            Reset();
            XmlElement limit = null;
            if (properties.FirstChild.Name.Equals("iq")) {
                XmlNode contentNode = properties.FirstChild.FirstChild;
                if (contentNode != null) {
                    limit = ((XmlElement) contentNode).GetElement(NODE_NAME, "draretro:limits");
                }
            }
            else {
                limit = ((XmlElement) properties.FirstChild).GetElement(NODE_NAME, "draretro:limits");
            }

            if (limit != null) {
                // Each attribute is read separately, so the three counts are taken exactly as they
                // appear on the element.
                _maxRecords = limit.GetIntegerAttribute("max");
                _pageSize = limit.GetIntegerAttribute("pagesize");
                _pageNumber = limit.GetIntegerAttribute("pagenumber");
            }
        }

        public void Reset() {
            _maxRecords = 0;
            _pageSize = 0;
            _pageNumber = 0;
        }

        public int MaxRecords {
            get { return _maxRecords; }
            set {
                if (value < 0) {
                    throw new ArgumentException(GT_0);
                }

                _maxRecords = value;
            }
        }

        public int PageNumber {
            get { return _pageNumber; }
            set {
                if (value < 0) {
                    throw new ArgumentException(GT_0);
                }

                _pageNumber = value;
            }
        }

        public int PageSize {
            get { return _pageSize; }
            set {
                if (value < 0) {
                    throw new ArgumentException(GT_0);
                }

                _pageSize = value;
            }
        }


    }
}
