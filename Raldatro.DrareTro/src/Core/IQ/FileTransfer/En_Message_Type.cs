/*
 * File transfer message kinds. The twelve distinct values run from 0 to 11, and each later member
 * aliases one of them, such as ACK for ACKNOWLEDGE_DATA.
 */
namespace Raldatro.DrareTro.Core.IQ.FileTransfer
{
	/// <summary>
	/// Indicator of the type of message, used on server side.
	/// </summary>
	public enum En_Message_Type
	{
		TRANSFER_REQUEST,
		ACKNOWLEDGE_TRANSFER,
		DATA,
		ACKNOWLEDGE_DATA,
		TRANSFERING,
		COMPLETED,
		TERMINATE,
		RESEND,
		CANCELLED,
		DUMMY,
		NOT_ACCEPTING,
		FILE_TRANSFER_ERROR,
		/// <summary>
		/// Aliases share values, so EndSession and FILE_TRANSFER_COMPLETED both equal COMPLETED (5)
		/// and can't be told apart once converted.
		/// </summary>
		FILE_TRANSFER_REQUEST = TRANSFER_REQUEST,
		FILE_TRANSFER_ACCEPTED = ACKNOWLEDGE_TRANSFER,
		FILE_TRANSFER_STARTED = TRANSFERING,
		FILE_TRANSFER_COMPLETED = COMPLETED,
		FILE_TRANSFER_CANCEL = CANCELLED,
		FILE_TRANSFER_REJECT = NOT_ACCEPTING,
		ChunkTransfer = DATA,
		ACK = ACKNOWLEDGE_DATA,
		EndSession = COMPLETED,
		TransferVerified = TERMINATE,
		ReSendMissingPackets = RESEND
	}
}
