namespace Raldatro.DrareTro.Administration.PacketLogging
{
	#region Using Directives
	using System;

	using System.Data;

	using Raldatro.DrareTro.Core;
	using Raldatro.DrareTro.Core.Extensions;
	using Raldatro.DrareTro.Core.Extensions.Data.Forms;
	using Raldatro.DrareTro.Administration.Users;
	#endregion Using Directives
	/// <summary>
	/// PacketLogSearcher  - instances of this class are used to search the registered packet log manager
	/// </summary>
	public class PacketLogSearcher
	{
		#region Fields
		private DataSet					_currentPage;
		private DataSubmit				_searchForm;
		private RecordLimitAndPagingExtension	_paging;
		private	PacketLogManager		_packetLogManager;
		/// <summary>
		/// Paging bounds and the first-search flag are declared but not set anywhere in this class.
		/// </summary>
		private int						_maxPage;
		private int						_minPage;
		private int						_actualMaxRecords;
		private bool					_firstSearchComplete;
		#endregion Fields

		#region Constructor
		/// <summary>
		/// PacketLogSearcher - instantiate and provide a searchform here.
		/// </summary>
		/// <param name="plm"></param>
		/// <param name="search"></param>
		/// <param name="paging"></param>
		internal PacketLogSearcher(PacketLogManager plm, DataSubmit search, RecordLimitAndPagingExtension paging)
		{
			// The manager is kept so that XMPPSession can reach its session.
			_packetLogManager = plm;
			_searchForm = search;
			_paging = paging;
		}
		#endregion Constructor
	
		#region Properties
		/// <summary>
		/// SearchCriteria - The current DataSubmit object used to perform searches
		/// </summary>
		public DataSubmit SearchCriteria
		{
			get {return _searchForm;}
		}

		/// <summary>
		/// CurrentPageSettings - retrieves the current page settings for this packet log searcher
		/// </summary>
		public RecordLimitAndPagingExtension CurrentPageSettings
		{
			get {return _paging;}
		}

		/// <summary>
		/// Page - the result set form <Paging/>
		/// </summary>
		public System.Data.DataSet Page
		{
			get {return _currentPage;}
		}
		#endregion Properties

		#region Methods
		#region Move Methods
		/// <summary>
		/// MoveFirst()
		/// </summary>
		/// <returns></returns>
		public System.Data.DataSet MoveFirst()
		{
			// All move methods return null, and Page stays null because nothing assigns
			// _currentPage.
			return null;
		}

		/// <summary>
		/// MovePrevious()
		/// </summary>
		/// <returns></returns>
		public System.Data.DataSet MovePrevious()
		{
			return null;
		}

		/// <summary>
		/// MoveNext()
		/// </summary>
		/// <returns></returns>
		public System.Data.DataSet MoveNext()
		{
			return null;
		}

		/// <summary>
		/// MoveLast()
		/// </summary>
		/// <returns></returns>
		public System.Data.DataSet MoveLast()
		{
			return null;
		}

		System.Type GetPage_pagingtype;
		/// <summary>
		/// GetPage()
		/// </summary>
		/// <returns></returns>
		private System.Data.DataSet GetPage()
		{
			// GetPage always returns null.
			return null;
		}

		public int MaxPage
		{
			get {return _maxPage;}
		}
		#endregion Move Methods
		
		#region Utility Methods
		public Session XMPPSession
		{
			// This throws if the searcher was built with a null manager.
			get {return _packetLogManager.XMPPConnection;}
		}
		#endregion
		#endregion Methods
	}
}
