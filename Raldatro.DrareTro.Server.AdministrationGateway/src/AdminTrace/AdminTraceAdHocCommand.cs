/*
 * Supplies the shared base for admin trace ad hoc commands. A subclass passes its display name and
 * discovery node name to the constructor, and the sealed Name and NodeName overrides return those
 * fixed values, so subclasses cannot redefine them. The gateway goes to the SecureCommand base,
 * and the runtime type is cached for trace calls.
 */
using System;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;

namespace Raldatro.DrareTro.Server.AdministrationGateway.AdminTrace
{
    /// <summary>
    /// Base class for the administrator trace commands.
    /// </summary>
    public abstract class AdminTraceAdHocCommand : ServerCore.AdHocCommands.SecureCommand
    {
        #region Members

        private AdminGateway    _gw;
        private string          _name;
        private string          _nodeName;
        private Type            _myType;

        #endregion

        #region Contructor

        public AdminTraceAdHocCommand(SessionManager sm, AdminGateway gw,
                                      string commandName, string discoNodeName)
            : base(gw)
        {
            _gw = gw;
            _name = commandName;
            _nodeName = discoNodeName;

            // GetType yields the concrete subclass rather than this abstract base, so trace output
            // names the actual command.
            _myType = GetType();
        }

        #endregion

        #region Properties

        public sealed override string NodeName {
            get { return _nodeName; }
        }

        public Type MyType {
            get { return _myType; }
        }

        public sealed override string Name {
            get { return _name; }
        }

        #endregion
    }
}
