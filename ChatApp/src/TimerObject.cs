/*
 * Holds a session Guid together with a started flag as two plain properties with no logic.
 */
using System;

namespace ChatApp {
    class TimerObject {
        private Guid sessionId;
        public Guid SessionId {
            get { return sessionId; }
            set { sessionId = value; }
        }

        private bool started;
        public bool Started {
            get { return started; }
            set { started = value; }
        }
    }
}
