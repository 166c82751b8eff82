/*
 * Holds one chat history entry: the recipient and sender JabberIDs, the message text and its
 * DateTime. The constructor assigns each value through the public properties, and all of them stay
 * settable afterwards with no validation.
 */
using System;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Base;

namespace ChatApp.Model
{
    public class MessageHistoryInfo
    {

        private JabberID to;
        private JabberID from;
        private string message;
        private DateTime date;

        /// <summary>
        /// Arguments come recipient first, then sender, so swapping them reverses the direction of
        /// the message.
        /// </summary>
        public MessageHistoryInfo(JabberID to, JabberID from, string message, DateTime date)
        {
            To = to;
            From = from;
            Message = message;
            Date = date;
        }

        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }
        public string Message
        {
            get { return message; }
            set { message = value; }
        }
        public JabberID From
        {
            get { return from; }
            set { from = value; }
        }
        public JabberID To
        {
            get { return to; }
            set { to = value; }
        }
    }
}
