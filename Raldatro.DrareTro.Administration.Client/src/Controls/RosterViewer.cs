using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.ManagedRosters;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Core;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    public class RosterTreeView : TreeView
    {
        private ManagedRoster _roster;
        private volatile bool _binding;

        public RosterTreeView() : this( null ) {}

        public RosterTreeView( ManagedRoster roster )
        {
            _roster = roster;
        }

        public ManagedRoster ManagedRoster
        {
            get { return _roster; }
            set { _roster = value; }
        }

        /// <summary>
        /// A request made while a previous one is still pending is dropped, not queued, even when
        /// it names a different roster. The roster is swapped in before the request is built,
        /// because the request goes to that roster's name. If building or sending the request
        /// throws, the busy flag is cleared and the exception goes to the caller.
        /// </summary>
        public void DataBindAsync( ManagedRoster roster )
        {
            if ( _binding )
                return;

            _binding = true;
            _roster = roster;

            try
            {
                RosterRequest request = new RosterRequest();
                request.To = ManagedRoster.Name;

                Session session = ManagedRoster.ManagedRosterFactory.XMPPConnection;
                session.BeginSend( request, session.DefaultTimeoutMS, sendCallback, session );
            }
            catch
            {
                _binding = false;
                throw;
            }
        }

        /// <summary>
        /// Runs on the session's callback thread, so the tree is filled by marshalling back to the
        /// control with BeginInvoke. On failure the busy flag is cleared so later binds can run,
        /// and the error is shown on the control's thread; the bind ends there.
        /// </summary>
        private void sendCallback( IAsyncResult asyncResult )
        {
            try
            {
                Session session = asyncResult.AsyncState as Session;
                RosterResponse response = WConvert.ToRosterResponse( session.EndSend( asyncResult ) );

                this.BeginInvoke( new finishDataBindCaller( finishDataBind ), new object[]{ response.Items } );
            }
            catch ( Exception ex )
            {
                _binding = false;
                MessageHandler.ShowError( this, "Unable to get the roster.", ex );
            }
        }

        /// <summary>
        /// An item appears once under each of its groups, as a separate clone. Items with no groups
        /// are not shown at all. The busy flag is cleared in the finally block so that a failure
        /// here does not block later binds.
        /// </summary>
        private void finishDataBind( RosterItems items )
        {
            BeginUpdate();
            try
            {
                Dictionary<string, RosterItems> groups = new Dictionary<string, RosterItems>();
                foreach ( RosterItem item in items )
                {
                    foreach ( string group in item.Groups )
                    {
                        if ( !groups.ContainsKey( group ) )
                            groups.Add( group, new RosterItems() );

                        groups[group].Add( item.CloneAsRosterItem() );
                    }
                }

                if ( Nodes.Count > 0 )
                    Nodes.Clear();

                foreach ( KeyValuePair<string, RosterItems> kvp in groups )
                    Nodes.Add( new RosterGroupTreeNode( kvp.Key, kvp.Value ) );

                ExpandAll();
            }
            finally
            {
                _binding = false;
                EndUpdate();
            }
        }
        
        private delegate void finishDataBindCaller( RosterItems items );
    }


    public class RosterGroupTreeNode : TreeNode
    {
        public RosterGroupTreeNode( string groupName , RosterItems groupItems )
            : base( groupName, 1, 1 )
        {
            foreach ( RosterItem item in groupItems )
            {
                // An item with no name is shown by the user part of its JID. The name is written
                // back onto the cloned item.
                if ( string.IsNullOrEmpty( item.Name ) )
                    item.Name = item.JID.UserName;

                Nodes.Add( new RosterItemTreeNode( item.Name ) );
            }
        }

    }


    public class RosterItemTreeNode : TreeNode
    {
        public RosterItemTreeNode( string friendlyName )
            : base( friendlyName, 0, 0 )
        {            
        }
    }
}
