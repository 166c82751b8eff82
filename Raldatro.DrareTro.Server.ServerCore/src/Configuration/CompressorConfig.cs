/*
 * Holds one compressor's assembly path and type name, and copies them to and from the path and
 * type attributes of an XML element. CompressorConfigCollection keeps these entries in a list,
 * with a typed Add and indexer over CollectionBase's inner list. CompressionConfig fills this list
 * from XML and loads each entry's assembly.
 */
using System;
using System.Collections;
using System.Xml;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
	/// <summary>
	/// Used to store information about a compressor
	/// 
	/// Note: type and path are not readonly so I can use them as 
	/// default values in my wizard.
	/// </summary>
	public class CompressorConfig
	{
        #region Fields

        private string _path;
        private string _type;

        #endregion
        #region Constructors

        public CompressorConfig()
        {}
        #endregion

        #region Properties

        public string Path
		{
			get { return _path; }
			set { _path = value; }
		}

		public string Type
		{
			get { return _type; }
			set { _type = value; }
		}
		#endregion

		#region Public Methods
		
		public void SetProperties(XmlElement ele)
		{
			// XmlElement.GetAttribute returns an empty string, not null, when the attribute is
			// absent, so both fields are non-null after a read.
			_path = ele.GetAttribute("path");
			_type = ele.GetAttribute("type");
		}

		public void GetProperties(XmlElement ele)
		{
			// A field that was never set stays null, and its attribute is then left out of the
			// element.
			if (_path != null)
				ele.SetAttribute("path",_path);

			if (_type != null)
				ele.SetAttribute("type",_type);
		}
		#endregion
	}


	public class CompressorConfigCollection : System.Collections.CollectionBase
	{
		#region Constructors

		public CompressorConfigCollection()
		{
		}
		#endregion
		
		#region Properties

		public int Add(CompressorConfig item)
		{
			return this.InnerList.Add(item);
		}
		public CompressorConfig this[int index]
		{
			get
			{
				return (CompressorConfig)(this.InnerList[index]);
			}
			set
			{
				this.InnerList[index] = value;
			}
		}
		#endregion
	}
}
