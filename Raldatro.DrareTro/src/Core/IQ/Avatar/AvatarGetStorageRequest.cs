/*
 * Builds an IQ get in the storage:client:avatar namespace and passes AvatarGetStorageResponse to
 * the base as the response type; one constructor also sets the recipient.
 */
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Avatar
{
    public class AvatarGetStorageRequest : IQGetPacket
    {
        public AvatarGetStorageRequest()
            : base("storage:client:avatar", typeof(AvatarGetStorageResponse))
        {
        }

        #region Constructors

        public AvatarGetStorageRequest( JabberID to) : base( "storage:client:avatar", 
			typeof(AvatarGetStorageResponse), to )
        {
        }

        #endregion
    }
}
