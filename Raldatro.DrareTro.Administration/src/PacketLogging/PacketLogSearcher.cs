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
		/// Paging bounds, the number of packets found, and whether the first page has been read.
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
			_paging.PageNumber = 1;
			return GetPage();
		}

		/// <summary>
		/// MovePrevious()
		/// </summary>
		/// <returns></returns>
		public System.Data.DataSet MovePrevious()
		{
			if (_paging.PageNumber > _minPage)
				_paging.PageNumber--;
			return GetPage();
		}

		/// <summary>
		/// MoveNext()
		/// </summary>
		/// <returns></returns>
		public System.Data.DataSet MoveNext()
		{
			if (_paging.PageNumber < _maxPage)
				_paging.PageNumber++;
			return GetPage();
		}

		/// <summary>
		/// MoveLast()
		/// </summary>
		/// <returns></returns>
		public System.Data.DataSet MoveLast()
		{
			_paging.PageNumber = _maxPage;
			return GetPage();
		}

		System.Type _pagingType = typeof(RecordLimitAndPagingExtension);
		/// <summary>
		/// GetPage()
		/// </summary>
		/// <returns></returns>
		private System.Data.DataSet GetPage()
		{
			// The search form and the paging (with the page number) go to the history command; the
			// server answers with the page and echoes the paging with its page size and maximum.
			DatasetEnabledCommandRequest request = new DatasetEnabledCommandRequest(PacketLogManager.GetLoggedDataCommand, _packetLogManager.FullServerLoggingNodeAddress);
			request.AddExtension(_searchForm);
			request.AddExtension(_paging);
			DatasetEnabledCommandResponse response = (DatasetEnabledCommandResponse)XMPPSession.EndSend(XMPPSession.BeginSend(request));
			_currentPage = response.Dataset;
			if (response.Extensions.Contains(_pagingType))
				_paging = (RecordLimitAndPagingExtension)response.Extensions[_pagingType];
			if (!_firstSearchComplete)
			{
				// Each row carries the number of packets the search found in all (a page without
				// rows comes back without its table).
				DataTable table = _currentPage != null && _currentPage.Tables.Count > 0 ? _currentPage.Tables[0] : null;
				_actualMaxRecords = table != null && table.Rows.Count > 0 ? Convert.ToInt32(table.Rows[0]["ActualMaxRecords"]) : 0;
				if (_paging.MaxRecords > 0)
					_actualMaxRecords = Math.Min(_actualMaxRecords, _paging.MaxRecords);
				_minPage = 1;
				_maxPage = _paging.PageSize > 0 ? Math.Max(1, (_actualMaxRecords + _paging.PageSize - 1) / _paging.PageSize) : 1;
				_firstSearchComplete = true;
			}
			return _currentPage;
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
