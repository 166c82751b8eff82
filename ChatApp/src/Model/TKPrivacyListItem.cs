/*
 * Pairs a privacy list type and an action with a Jabber ID value in three settable properties that
 * do no checking.
 */
using ChatApp.Controllers;
using Raldatro.DrareTro.Base;

namespace ChatApp.Model
{
    public class TKPrivacyListItem
    {
        #region Properties

        private En_Privacy_List_Type type;

        public En_Privacy_List_Type Type
        {
            get { return type; }
            set { type = value; }
        }

        private JabberID value;

        public JabberID Value
        {
            get { return this.value; }
            // this.value is needed because the setter's implicit value parameter hides the field
            // of the same name.
            set { this.value = value; }
        }

        private En_Privacy_List_Action action;

        public En_Privacy_List_Action Action
        {
            get { return action; }
            set { action = value; }
        } 
        #endregion
    }
}
