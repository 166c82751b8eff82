using System.Collections.Generic;

namespace Raldatro.DrareTro.Base.HTTP
{
	/// <summary>
	/// 
	/// </summary>
	public class HTTPHeader
	{
		/// <summary>
		/// 
		/// </summary>
		public struct Field
		{
			/// <summary>
			/// 
			/// </summary>
			public string Name;
			/// <summary>
			/// 
			/// </summary>
			public string Value;


			/// <summary>
			/// 
			/// </summary>
			/// <param name="name"></param>
			/// <param name="value"></param>
			public Field(string name, string value)
			{
				// Field is a struct, so AddField returns a copy and changing it does not touch the
				// stored entry.
				Name = name;
				Value = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		private List<Field> _fields;
		/// <summary>
		/// Version and status string stay null until set, unlike status code and request URI.
		/// </summary>
		private HTTPHeaderType _headerType;
		private string _httpVersion;
		private string _requestUri;
		private string _statusCode;
		private string _statusString;


		/// <summary>
		/// 
		/// </summary>
		public HTTPHeader()
		{
			// The field list is made here, so Fields is never null and AddField can always append.
			_fields = new List<Field>();

			// Status code and request URI start empty rather than null.
			_statusCode = string.Empty;
			_requestUri = string.Empty;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="headerData"></param>
		public HTTPHeader(string headerData)
			: this()
		{ }


		/// <summary>
		/// 
		/// </summary>
		/// <param name="field"></param>
		/// <returns></returns>
		public Field AddField(Field field)
		{
			// Duplicate names are allowed; each call appends a new entry in order.
			this.Fields.Add(field);

			return field;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public Field AddField(string name, string value)
		{
			return this.AddField(new Field(name, value));
		}


		/// <summary>
		/// 
		/// </summary>
		public List<Field> Fields
		{
			get
			{
				return _fields;
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public HTTPHeaderType HeaderType
		{
			get
			{
				return _headerType;
			}
			set
			{
				_headerType = value;
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public string HTTPVersion
		{
			get
			{
				return _httpVersion;
			}
			set
			{
				_httpVersion = value;
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public string RequestUri
		{
			get
			{
				return _requestUri;
			}
			set
			{
				_requestUri = value;
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public string StatusCode
		{
			get
			{
				return _statusCode;
			}
			set
			{
				_statusCode = value;
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public string StatusString
		{
			get
			{
				return _statusString;
			}
			set
			{
				_statusString = value;
			}
		}
	}
}
