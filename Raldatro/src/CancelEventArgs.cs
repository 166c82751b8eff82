/*
 * Event arguments carrying a read-write Cancel flag, false by default or set through the second
 * constructor.
 */
using System;

namespace Raldatro {
    [Serializable]
    public class CancelEventArgs : EventArgs {

        public CancelEventArgs() { }

        public CancelEventArgs(Boolean cancel)
            : this() {
                this.Cancel = cancel;
        }

        public Boolean Cancel { get; set; }
    }
}
