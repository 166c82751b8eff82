/*
 * Plugs the file-transfer profile into stream initiation. It builds a FileTransfer to run a
 * negotiated stream, turns outgoing options into a FileTransferRequest carrying the file's
 * metadata, and answers an incoming request with the chosen stream method and any requested byte
 * range.
 */
using System;
using System.Linq;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Bytestreams;
using Raldatro.DrareTro.Core.IQ.FileTransfer;

namespace Raldatro.DrareTro.Core.Bytestreams
{
    internal class FileTransferProfile : BytestreamProfile
    {
        private FileTransferManager _ftmanager;

        public FileTransferProfile() : base("http://jabber.org/protocol/si/profile/file-transfer",
            BytestreamDirection.Incoming, BytestreamDirection.Outgoing)
        {
        }

        /// <summary>
        /// The as-cast yields null for options of another type, and that null is passed on to
        /// FileTransfer.
        /// </summary>
        public override BytestreamTransaction CreateAppInstance(
            StreamInitiationOptions options)
        {
            return new FileTransfer(options as FileTransferOptions);
        }

        public override Core.IQ.Bytestreams.StreamInitiationRequest CreateRequest(
            string streamId, string[] streamMethods, JabberID to)
        {
            return new FileTransferRequest(streamId, streamMethods, to);
        }

        /// <summary>
        /// Throws InvalidCastException for options of another type. The date is sent only when it
        /// has been set away from the DateTime.MinValue default, and the hash only when it is
        /// non-empty.
        /// </summary>
        public override StreamInitiationRequest CreateRequest(string streamId,
            StreamInitiationOptions options, JabberID to)
        {
            FileTransferOptions opts = options as FileTransferOptions;
            if (opts == null)
                throw new InvalidCastException(
                    "Incorrect StreamInitiationOptions in FileTransferProfile");

            FileTransferRequest ft = new FileTransferRequest(streamId, opts.StreamMethods, to)
                                {
                                    FileName = opts.FileName,
                                    FileSize = opts.FileSize,
                                };
            if (opts.FileLastModifiedUtc != DateTime.MinValue)
                ft.FileDate = XmlConvert.ToString(opts.FileLastModifiedUtc, XmlDateTimeSerializationMode.Utc);
            if (!string.IsNullOrEmpty(opts.FileHash))
                ft.FileHash = opts.FileHash;

            return ft;
        }

        public override StreamInitiationResponse CreateResponse(StreamInitiationRequest request,
            StreamInitiationOptions options)
        {
            StreamInitiationResponse result = null;
            FileTransferOptions ftopts = options as FileTransferOptions;
            FileTransferRequest ftrequest = request as FileTransferRequest;

            string method = string.Empty;
            //ok, we specify our choice of method
            foreach(string offered in options.StreamMethods)
            {
                foreach(string requested in request.StreamMethods)
                {
                    if (offered == requested)
                    {
                        method = offered;
                        break;
                    }
                }
                if (!string.IsNullOrEmpty(method))
                    break;                
            }
            if (string.IsNullOrEmpty(method))
            {
                //this should never happen since the last step would
                //have been handled by the manager complaining about not
                //supporting any offerred methods. However, just in case
                //our plans go awry.
                return result;
            }

            // A range response is built only when part of the file was asked for. For example,
            // offset 100 with length -1 sends Offset 100 and Length -1, and Math.Max clamps a
            // negative offset to 0 and any length below -1 to -1.
            if (ftopts.RangeOffset > 0 || ftopts.RangeLength > 0)
            {
                result =
                    new FileTransferResponse(ftrequest, method)
                        {
                            Offset = Math.Max(ftopts.RangeOffset, 0L),
                            Length = Math.Max(ftopts.RangeLength, -1L)
                        };
            }
            else
                result =
                    new StreamInitiationResponse(request, method);

            
            return result;
        }
    }
}
