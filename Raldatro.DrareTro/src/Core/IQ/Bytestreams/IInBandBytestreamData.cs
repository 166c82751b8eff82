/*
 * One in-band bytestream chunk: stream identifier, sequence number and raw data bytes.
 */
namespace Raldatro.DrareTro.Core.IQ.Bytestreams
{
	public interface IInBandBytestreamData
	{
		string StreamID {get;set;}
		int Sequence {get;set;}
		byte[] Data {get;set;}
	}
}
