/*
 * Carries two read-only flags with a context-change event, telling handlers whether properties and
 * refresh should be enabled; both are fixed at construction.
 */
using System;
using System.Windows.Forms;

using Raldatro.DrareTro.Administration.Client;
using Raldatro.Windows.Forms;

namespace Raldatro.DrareTro.Administration.Client.Controls {
	public class ContextChangedEventArgs : EventArgs {
		
		#region member fields

		private bool _enableProperties;
		private bool _enableRefresh;

		#endregion member fields

		#region constructors

		/// <summary>
		/// With no arguments, both flags are true.
		/// </summary>
		public ContextChangedEventArgs() : this(true, true) {}

		/// <summary>
		/// Only the properties flag is chosen here; refresh stays enabled.
		/// </summary>
		public ContextChangedEventArgs(bool enableProperties) : this(enableProperties, true) {}

		public ContextChangedEventArgs(bool enableProperties, bool enableRefresh) {
			_enableProperties = enableProperties;
			_enableRefresh = enableRefresh;
		}

		#endregion constructors

		#region properties

		public bool EnableProperties {
			get { return _enableProperties; }
		}

		public bool EnableRefresh {
			get { return _enableRefresh; }
		}

		#endregion properties

	}
}
