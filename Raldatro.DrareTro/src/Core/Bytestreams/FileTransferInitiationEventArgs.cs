/*
 * Event data handed to listeners when a peer offers a stream. The base class holds the incoming
 * request, the negotiation options and the manager, and listeners answer by setting Cancel or
 * ChosenMethod. The file-transfer subclass copies the request's file metadata into a
 * FileTransferOptions at construction and exposes read-only views of the request. LocalFilepath
 * and MaxStreamBlocksize write through to those options, so a handler's choices reach the later
 * response.
 */
using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.FileTransfer;
using System.Xml;

namespace Raldatro.DrareTro.Core.Bytestreams
{
    public class StreamInitiationEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
        public string ChosenMethod { get; set; }
        public string[] OfferedMethods { get; private set; }

        /// <summary>
        /// The options object passed here is what GenericInitiationOptions returns, so a subclass
        /// must pass the concrete options type it later casts back to.
        /// </summary>
        public StreamInitiationEventArgs(StreamInitiationManager siManager, StreamInitiationOptions options,
            IQ.Bytestreams.StreamInitiationRequest request)
        {
            BaseRequest = request;
            OfferedMethods = request.StreamMethods;
            Manager = siManager;
            GenericInitiationOptions = options;
        }

        public IQ.Bytestreams.StreamInitiationRequest BaseRequest { get; private set; }
        public StreamInitiationOptions GenericInitiationOptions { get; private set; }
        public StreamInitiationManager Manager { get; private set; }
    }



    public class FileTransferInitiationEventArgs : StreamInitiationEventArgs
    {
        private string _localpath;

        public FileTransferInitiationEventArgs(StreamInitiationManager siManager,
            IQ.FileTransfer.FileTransferRequest request) :
                base(siManager, new FileTransferOptions(), request)
        {
            // FileName goes through a setter that probes the local disk for a file of that name;
            // FileSize is assigned after it, so the request's size is what the options keep.
            Options.FileHash = request.FileHash;
            Options.FileName = request.FileName;
            Options.FileSize = request.FileSize;
            Options.Description = request.Description;
            // An empty or missing date leaves FileLastModifiedUtc at the DateTime.MinValue
            // default, while a malformed date makes XmlConvert throw a FormatException out of this
            // constructor.
            if (!string.IsNullOrEmpty(request.FileDate))
                Options.FileLastModifiedUtc = XmlConvert.ToDateTime(request.FileDate, XmlDateTimeSerializationMode.Utc);
        }

        public string Description
        {
            get { return this.Request.Description; }
        }

        public string FileDate
        {
            get { return this.Request.FileDate; }
        }

        public string FileHash
        {
            get { return this.Request.FileHash; }
        }

        public string FileName
        {
            get { return this.Request.FileName; }
        }

        public long FileSize
        {
            get { return this.Request.FileSize; }
        }

        public JabberID From
        {
            get { return this.Request.From; }
        }

        public string LocalFilepath
        {
            get { return _localpath; }
            set
            {
                // When the file exists, setting FilePath also refreshes FileName, FileSize and
                // FileLastModifiedUtc from disk, replacing the values copied from the request.
                Options.FilePath = _localpath = value;
            }
        }

        public int MaxStreamBlocksize
        {
            get { return Options.MaxBlocksize; }
            set { Options.MaxBlocksize = value; }
        }

        private FileTransferOptions Options
        {
            get { return this.GenericInitiationOptions as FileTransferOptions; }
        }

        public bool RangeSupported
        {
            get { return Request.RangeSUpported; }
        }

        public IQ.FileTransfer.FileTransferRequest Request
        {
            get { return this.BaseRequest as FileTransferRequest; }
        }

        public JabberID To
        {
            get { return this.Request.To; }
        }
    }
}
