/*
 * Register request that can carry a room registration submission as its extension.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.IQ.Register;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
    public class RoomRegisterRequest : RegisterRequest
    {
        #region Constructors

        public RoomRegisterRequest()
        {
        }

        public RoomRegisterRequest(DataSubmit registrationForm)
        {
            // The form is both kept in RegistrationForm and added to Extensions; the parameterless
            // constructor leaves the property null and adds nothing.
            RegistrationForm = registrationForm;
            Extensions.Add(RegistrationForm);
        }

        #endregion

        #region Public Properties

        #region Get/Set

        public DataSubmit RegistrationForm { get; protected set; }

        #endregion

        #endregion
    }
}
