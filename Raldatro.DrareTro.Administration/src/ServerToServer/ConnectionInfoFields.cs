/*
 * Turns the state of server-to-server connections into a data form for administration.
 * BuildConnectionInfoForm takes one domain-pair group and its list of connections and returns a
 * "Connection Information" result. It declares one column per field key, then adds one item per
 * connection. Each item copies the group's state, category and domains, so these values repeat in
 * every row. The two nested classes are plain property holders that callers fill in before
 * building the form.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Raldatro.Net.Security;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

namespace Raldatro.DrareTro.Administration.ServerToServer {
    public class ConnectionInfoFields {
        /// <summary>
        /// These strings are the field variable names that consumers of the form see, so changing
        /// one changes what clients must match; the remote end point key reads "remoteipendpoint",
        /// unlike its constant name.
        /// </summary>
        public const string State = "s2s#cnninfo_state";
        public const string Category = "s2s#cnninfo_category";
        public const string LocalDomain = "s2s#cnninfo_localdomain";
        public const string RemoteDomain = "s2s#cnninfo_remotedomain";
        public const string Direction = "s2s#cnninfo_direction";
        public const string LocalEndPoint = "s2s#cnninfo_localendpoint";
        public const string SecurityProtocol = "s2s#cnninfo_securityprotocol";
        public const string RemoteEndPoint = "s2s#cnninfo_remoteipendpoint";

        public const string FormType = "http://jabber.org/protocol/s2s#cnninfo";

        /// <summary>
        /// The result form of a domain pair: one item per connection, each with the group's state,
        /// category and domains and the connection's direction, end points and security protocol.
        /// </summary>
        public static DataResult BuildConnectionInfoForm(S2SDomainPairConnectionGroupInformation group, IList<S2SConnectionInformation> connections) {
            DataResult form = new DataResult("Connection Information");
            // Each key is passed as both the field variable and its label, and every column is a
            // single-line text field; this order matches the order in which each item adds its
            // fields below.
            foreach (string var in new string[] { State, Category, LocalDomain, RemoteDomain, Direction, LocalEndPoint, SecurityProtocol, RemoteEndPoint })
                form.FieldDefinitions.Add(DataFieldTypeEnum.TextSingle, var, false, var);

            // An empty connection list gives a form with column definitions but no items.
            foreach (S2SConnectionInformation connection in connections) {
                DataItem item = new DataItem();
                item.Fields.Add(new TextSingleField(String.Empty, State, false, group.State.ToString()));
                item.Fields.Add(new TextSingleField(String.Empty, Category, false, group.Category.ToString()));
                // The group and its DomainPair must be non-null, since their members are read on
                // every item without checks.
                item.Fields.Add(new TextSingleField(String.Empty, LocalDomain, false, group.DomainPair.LocalDomain.ToString()));
                item.Fields.Add(new TextSingleField(String.Empty, RemoteDomain, false, group.DomainPair.RemoteDomain.ToString()));
                item.Fields.Add(new TextSingleField(String.Empty, Direction, false, connection.Direction.ToString()));
                // Convert.ToString turns a null end point into an empty string instead of
                // throwing, unlike the ToString calls on the other values.
                item.Fields.Add(new TextSingleField(String.Empty, LocalEndPoint, false, Convert.ToString(connection.LocalEndPoint)));
                item.Fields.Add(new TextSingleField(String.Empty, SecurityProtocol, false, connection.SecureProtocol.ToString()));
                item.Fields.Add(new TextSingleField(String.Empty, RemoteEndPoint, false, Convert.ToString(connection.RemoteEndPoint)));
                form.Items.Add(item);
            }
            return form;
        }

        /// <summary>
        /// Domain-level data shared by all connections of one local/remote domain pair; only
        /// DomainPair, Category and State reach the form.
        /// </summary>
        public sealed class S2SDomainPairConnectionGroupInformation {
            private S2SDomainPair _domainPair;
            private S2SConnectionCategory _category;
            private S2SAuthenticationMode _mode;

            private S2SDomainPairConnectionGroupState _state;

            public S2SDomainPair DomainPair {
                get { return _domainPair; }
                set { _domainPair = value; }
            }

            public S2SConnectionCategory Category {
                get { return _category; }
                set { _category = value; }
            }

            public S2SAuthenticationMode Mode {
                get { return _mode; }
                set { _mode = value; }
            }

            public S2SDomainPairConnectionGroupState State {
                get { return _state; }
                set { _state = value; }
            }
        }

        public sealed class S2SConnectionInformation {
            /// <summary>
            /// The wildcard address with port 0 serves as the "no end point" marker that IsEmpty
            /// compares against.
            /// </summary>
            public static IPEndPoint EmptyEndPoint = new IPEndPoint(IPAddress.Any, 0);

            private EndPoint _localEndPoint;
            private EndPoint _remoteEndPoint;
            
            private S2SConnectionDirection _direction;
            private SupportedSecureProtocol _secureProtocol;
            private S2SAuthenticationMode _mode;

            public S2SConnectionDirection Direction {
                get { return _direction; }
                set { _direction = value; }
            }

            public EndPoint LocalEndPoint {
                get { return _localEndPoint; }
                set { _localEndPoint = value; }
            }

            public EndPoint RemoteEndPoint {
                get { return _remoteEndPoint; }
                set { _remoteEndPoint = value; }
            }

            public SupportedSecureProtocol SecureProtocol {
                get { return _secureProtocol; }
                set { _secureProtocol = value; }
            }

            public bool IsEmpty {
                get {
                    return
                        this.LocalEndPoint.Equals(EmptyEndPoint) &&
                        this.RemoteEndPoint.Equals(EmptyEndPoint);
                }
            }
        }
    }
}
