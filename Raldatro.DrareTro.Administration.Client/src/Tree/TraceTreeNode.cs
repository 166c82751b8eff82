/*
 * Keeps a server trace session and shows its messages in the AdminTraceViewer grid. Batches from
 * the session are sent to the viewer's thread and appended to the one table in _traceData. Clear,
 * Save and Open use that same table. Each menu action ends with OnContextChanged, which enables
 * the menu items according to whether the session has started. Start and Stop use _traceSession,
 * which is assigned only in OnGetData, so they expect OnGetData to have run first.
 */
using System;
using System.Windows.Forms;
using System.Xml;

using Raldatro.Trace;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Administration.AdminTrace;
using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.Windows.Forms;

namespace Raldatro.DrareTro.Administration.Client.Tree
{
	public class TraceTreeNode : AdministrationPluginTreeNode
	{
		#region Members
		/// <summary>
		/// Created once in the constructor and returned as DefaultDisplayControl; its
		/// dgTraceMessages grid is bound to _traceData.TraceItems.
		/// </summary>
		private AdminTraceViewer	_adminTrace;
		/// <summary>
		/// Null until OnGetData runs; each OnGetData call ends the old session and creates a new
		/// one.
		/// </summary>
		private TraceSession		_traceSession;

		/// <summary>
		/// Holds the rows from every session, because OnGetData replaces the session but never
		/// clears this table; only Clear or disposal of the node drops them.
		/// </summary>
		private Trace.TraceItem     _traceData = new TraceItem();

        /// <summary>
        /// Set by Start after the trace packets are registered with the message factory, so later
        /// Start calls on this node skip that step.
        /// </summary>
        bool            _hasScanned = false;

		private EnhancedMenuItem	_startMenu;
		private EnhancedMenuItem	_stopMenu;
		private EnhancedMenuItem	_clearMenu;
		private EnhancedMenuItem	_saveMenu;
		private EnhancedMenuItem	_openMenu;
		private EnhancedMenuItem	_propertiesMenu;
		#endregion

		#region Constructor
		public TraceTreeNode() : base( "Trace", AdministrationTreeView.Images.Trace )
		{
			_startMenu = AppendMenuItem( "&Start Trace", new EventHandler( OnStartTrace ) );

			_stopMenu = AppendMenuItem( "Sto&p Trace", new EventHandler( OnStopTrace ) );

			AppendMenuItem( new ToolStripSeparator() );

			_openMenu = AppendMenuItem( "&Open Trace", new EventHandler( OnOpenTrace ) );

			_saveMenu = AppendMenuItem( "Sa&ve Trace", new EventHandler( OnSaveTrace ) );

			_clearMenu = AppendMenuItem( "&Clear Trace", new EventHandler( OnClearTrace ) );

			AppendMenuItem( new ToolStripSeparator() );

			_propertiesMenu = AppendMenuItem( "P&roperties", new EventHandler( onPropertiesClicked ) );

			// The viewer must exist before OnContextChanged, which ends by calling
			// _adminTrace.RefreshContext.
			_adminTrace = new AdminTraceViewer( this );

			// With no session yet traceOccuring is false, so Start and Open begin enabled and Stop
			// and Properties begin disabled.
			OnContextChanged();
		}
		#endregion
		#region Properties
		public Raldatro.Trace.TraceItem TraceData { get { return _traceData; } }
		public Raldatro.DrareTro.Administration.AdminTrace.TraceSession TraceSession { get { return _traceSession; } }
		public override Control DefaultDisplayControl { get { return _adminTrace; } }

		public override string Description
		{
			get
			{
				return "This area provides a real-time view into what is happening on the DrareTro Server.";
			}
		}
		#endregion
		#region Methods
		/// <summary>
		/// A started session disables Open and Start and enables Stop and Properties; a stopped or
		/// missing session gives the reverse. Clear and Save stay enabled in both cases.
		/// </summary>
		private void OnContextChanged()
		{
			bool	traceOccuring = false;
			
			if( _traceSession != null )
			{
				traceOccuring				= _traceSession.Started;
			}

			_openMenu.Enabled               = _startMenu.Enabled = !traceOccuring;
			_stopMenu.Enabled               = _propertiesMenu.Enabled = traceOccuring;

			_clearMenu.Enabled              = _saveMenu.Enabled = true;

			_adminTrace.RefreshContext();
		}

		protected override void OnGetData( EventArgs e )
		{
			base.OnGetData( e );
			if( _traceSession != null )
			{
				// Unhooked before End so that messages from the old session no longer reach this
				// node's grid.
				_traceSession.TraceMessagesReceived -= new Raldatro.DrareTro.Administration.AdminTrace.TraceSession.TraceMessagesReceivedEventHandler(OnTraceMessagesReceived);
				if( _traceSession.Started )
				{
					try
					{
						_traceSession.End();
					}
					catch( Exception Err )
					{
						// A failed End is only reported; a new session is still created below.
						MessageHandler.ShowError( "Error occured stopping the trace session.", Err );
					}
				}
			}
			_traceSession = new TraceSession( this.Session );
			_traceSession.TraceMessagesReceived += new Raldatro.DrareTro.Administration.AdminTrace.TraceSession.TraceMessagesReceivedEventHandler(OnTraceMessagesReceived);
			// Rebinds the grid to the same table, so rows already collected stay visible.
			_adminTrace.dgTraceMessages.DataSource = _traceData.TraceItems;
		}

		protected override void OnDataBind( EventArgs e )
		{
			base.OnDataBind( e );
			OnContextChanged();
		}

		/// <summary>
		/// Matches the EventHandler signature the Properties menu item needs and forwards to the
		/// overridable OnPropertiesClicked.
		/// </summary>
		private void onPropertiesClicked(object sender, EventArgs e)
		{
			OnPropertiesClicked(e);
		}

		protected override void OnPropertiesClicked( EventArgs e )
		{
			base.OnPropertiesClicked( e );
			this._adminTrace.ShowPropertiesDialog();
		}

		protected virtual void OnTraceMessagesReceived( TraceSession sender, TraceItem Messages )
		{
			// Drops batches that are null, have no tables or have no rows, so no UI call is queued
			// for them.
			if( Messages == null || Messages.Tables.Count==0 || Messages.TraceItems.Rows.Count==0)
			{
				return;
			}

			// BeginInvoke queues CopyDataToGrid on the thread that owns the viewer and returns
			// without waiting for it.
			_adminTrace.BeginInvoke(
					new NewDataForTraceDelegate( CopyDataToGrid ),
					new object[]{Messages} );
		}

		private void CopyDataToGrid( TraceItem data )
		{
			// The batch is disposed once its rows have been copied, whether or not the copy
			// succeeds.
			using( data )
			{
				try
				{
					TraceItem.TraceItemsDataTable traceData = _traceData.TraceItems;
					// Into an empty table the rows go with the grid unbound: Mono's DataGrid, bound to an
					// empty list, fails when its first rows come and never moves its current row again,
					// which leaves the detail box empty (see the README).
					bool empty = traceData.Rows.Count == 0;
					if( empty ) _adminTrace.dgTraceMessages.DataSource = null;
					// BeginLoadData suspends notifications, index upkeep and constraints until
					// EndLoadData; the finally block makes sure that happens even if an import
					// throws.
					traceData.BeginLoadData();
					try
					{
						TraceItem.TraceItemsDataTable dataRows = data.TraceItems;
						for( int i=0; i<dataRows.Rows.Count; i++ )
						{
							// ImportRow copies each row's values into _traceData's table, so the
							// table does not depend on the disposed batch.
							traceData.ImportRow( dataRows.Rows[i] );
						}
					}
					finally
					{
						traceData.EndLoadData();
						if( empty ) _adminTrace.dgTraceMessages.DataSource = traceData;
					}	
				}
				catch( Exception Err )
				{
					MessageHandler.ShowError( "Error occured while displaying new trace data.", Err );
				}
			}
		}

		protected virtual void OnStartTrace( object sender, EventArgs e ) { Start( true ); }

		protected virtual void OnStopTrace( object sender, EventArgs e ) { Stop(); }

		protected virtual void OnClearTrace( object sender, EventArgs e ) { Clear(); }

		protected virtual void OnSaveTrace( object sender, EventArgs e ) { Save(); }

		protected virtual void OnOpenTrace( object sender, EventArgs e ){ Open(); }

		private delegate void FoundTraceableClassDelegate( string classname, TraceLevel level, string description );

		/// <summary>
		/// Start a tracing event on the server.
		/// </summary>
		public void Start( bool adminOnlyFilter )
		{
			// The finally block restores the cursor and refreshes the menus on every path,
			// including the early return below.
			_adminTrace.Cursor = Cursors.WaitCursor;
			try
			{
				if( _traceSession.Started )
				{
					MessageHandler.ShowError( "Trace is already running." ); 
					return;
				}

				// Add The trace packet specialization if it hasn't already been added
				if( !_hasScanned ) 
				{
					// Adds the trace message packet types as relations of the headline packet
					// prototype, presumably so the factory can build trace messages arriving from
					// the server.
					Packet			headline = Session.MessageFactory.PrototypePackets.FindPacketByType( typeof( Raldatro.DrareTro.Core.Message.HeadlineMessagePacket ) );
					Session.MessageFactory.PrototypePackets.AddRelationship( headline, new TraceMessagePacket() );
					Session.MessageFactory.PrototypePackets.AddRelationship( headline, new NewTraceableClassMessagePacket() );

					_hasScanned = true;
				}	
			
				// The Start menu item always passes true for adminOnlyFilter.
				_traceSession.Begin( adminOnlyFilter );
			}
			catch( Exception Err )
			{
				// Every failure, including a lack of permission, ends up here, and the menus are
				// then updated from the session's actual Started state.
				MessageHandler.ShowError( "Unable to start trace session. Either you do not have permission, or the server does not support it.", Err ); 
			}
			finally
			{
				_adminTrace.Cursor = Cursors.Default;
				OnContextChanged();
			}
		}



		/// <summary>
		/// Stop the tracing event on the server.
		/// </summary>
		public void Stop()
		{
			try
			{
				// End is called whether or not the session has started; any error it throws is
				// reported.
				_traceSession.End();
			} 
			catch( Exception Err )
			{
				MessageHandler.ShowError( "Error occured stopping the trace session.", Err );
			}
			finally
			{
				OnContextChanged();
			}
		}

		/// <summary>
		/// Clear the trace log.
		/// </summary>
		public void Clear()
		{
			try
			{
				// Only the rows are removed; the grid stays bound to the same table.
				_traceData.TraceItems.Clear();
			} 
			catch( Exception Err )
			{
				MessageHandler.ShowError( "Error clearing trace.", Err );
			}
			finally
			{
				OnContextChanged();
			}
		}

		/// <summary>
		/// Create a file save dialog and save the trace item.
		/// </summary>
		public void Save()
		{
			_adminTrace.Cursor = Cursors.WaitCursor;
    
			try
			{
				using( SaveFileDialog sfd = new SaveFileDialog() )
				{
					sfd.Title = "Save the Trace Data";
					sfd.AddExtension = true;
					sfd.DefaultExt = "xml";
					sfd.Filter = "Xml Files (*.xml)|*.xml";
					if( sfd.ShowDialog( _adminTrace ) == DialogResult.OK )
					{
						// Writes the whole _traceData dataset, not only its TraceItems table.
						_traceData.WriteXml( sfd.FileName );
					}      
				}
			}
			catch( Exception Err )
			{
				MessageHandler.ShowError( "Error saving trace.", Err );
			}
			finally
			{
				_adminTrace.Cursor = Cursors.Default;
				OnContextChanged();
			}

		}

		/// <summary>
		/// Create an open file dialog to view an existing trace file.
		/// </summary>
		/// <returns></returns>
		public bool Open()
		{
      
			// Returns true only when the user picks a file and it is read without error; returns
			// false on cancel or failure.
			_adminTrace.Cursor = Cursors.WaitCursor;

			try
			{
				using( OpenFileDialog ofd = new OpenFileDialog() )
				{
					ofd.Title = "Open Saved Trace Data";
					ofd.AddExtension = true;
					ofd.DefaultExt = "xml";
					ofd.Filter = "Xml Files (*.xml)|*.xml";
					if( ofd.ShowDialog( _adminTrace ) == DialogResult.OK )
					{
						XmlReaderSettings settings = new XmlReaderSettings();
						// With DTDs prohibited and no resolver, reading the file loads no DTD and
						// no external resource.
						settings.DtdProcessing = DtdProcessing.Prohibit;
						settings.XmlResolver = null;
						using( XmlReader reader = XmlReader.Create( ofd.FileName, settings ) )
						{
							// Into an empty table with the grid unbound, as in CopyDataToGrid.
							bool empty = _traceData.TraceItems.Rows.Count == 0;
							if( empty ) _adminTrace.dgTraceMessages.DataSource = null;
							// The file is read into the existing dataset, which is not cleared
							// first.
							_traceData.ReadXml( reader );
							if( empty ) _adminTrace.dgTraceMessages.DataSource = _traceData.TraceItems;
						}

						return true;
					}      
				}
			}
			catch( Exception Err )
			{
				MessageHandler.ShowError( "Error opening trace.", Err );
			}
			finally
			{
				_adminTrace.Cursor = Cursors.Default;
				OnContextChanged();
			}

			return false;
		}

		/// <summary>
		/// Signature used by OnTraceMessagesReceived to hand CopyDataToGrid to BeginInvoke.
		/// </summary>
		private delegate void NewDataForTraceDelegate( TraceItem newData );

		#endregion
	}
}
