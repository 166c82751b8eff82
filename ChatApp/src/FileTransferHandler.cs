/*
 * Moves files between two peers as numbered UDP datagrams, with per-session state kept in
 * hashtables keyed by the session Guid's string form. A sender registers with InitateSession, then
 * BeginTransfer pushes every chunk to the peer's endpoint and starts ReceivePackets to hear ACKs,
 * resend requests and verification. A receiver registers with AcceptFileTransfer, which records
 * the chunk ids still outstanding and starts WriteFile. ReceivePackets hands incoming chunks to
 * SaveData, which queues them on the session's FileTransferInfo for WriteFile to write at their
 * offset. Missing chunks are requested by id after EndSession or a 10-second writer timer, and
 * ClearSession removes a session from every table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.FileTransfer;
using System.IO;
using ChatApp.Utils;
using ChatApp.Properties;
using System.Runtime.InteropServices;
using System.Text;
using log4net;

namespace ChatApp
{
    public class FileTransferHandler
    {
        /// <summary>
        /// Bytes of file data per chunk; chunk n starts at n * 8164, so a 20000-byte file becomes
        /// chunks 0 and 1 of 8164 bytes and chunk 2 of 3672 bytes.
        /// </summary>
        private const int FILE_CHUNK_DATA_SIZE = 8164;

        /// <summary>
        /// Created on the first call to getInstance and shared from then on.
        /// </summary>
        private static FileTransferHandler fileTransferHandler = null;
        private static readonly ILog log = LogManager.GetLogger(typeof(FileTransferHandler));

        public delegate void DataReceived(FileTransferInfo fileTransferInfo);
        public delegate void TransferCancelled(FileTransferInfo fileTransferInfo);
        public delegate void TransferCompleted(FileTransferInfo fileTransferInfo);

        public event DataReceived OnDataReceived;
        public event TransferCancelled OnTransferCancelled;
        public event TransferCompleted OnTransferCompleted;

        /// <summary>
        /// Serializer used by both Send overloads; ReceivePackets creates its own for each packet
        /// it decodes.
        /// </summary>
        MessageProcessor messageProcessor = new MessageProcessor();
        Hashtable activeTransfers = new Hashtable(); //Mapping session to FileTransferInfo
        Hashtable packetsReceived = new Hashtable(); //Mapping packet id to Sessions
        Hashtable dataPackets = new Hashtable(); //Queue of Packet Received for Each Session.
        Hashtable completedThreads = new Hashtable(); //Contains Receiver Threads for removal Sync.
        Hashtable activeReceiveThreads = new Hashtable(); //Contains Threads Listening to File. 

        private FileTransferHandler()
        {

        }

        /// <summary>
        /// Returns the shared handler, constructing it the first time it is asked for.
        /// </summary>
        public static FileTransferHandler getInstance()
        {
            if (fileTransferHandler == null)
            { fileTransferHandler = new FileTransferHandler(); }

            return fileTransferHandler;
        }

        /// <summary>
        /// Runs the whole send on a new thread so the caller does not wait while every chunk goes
        /// out.
        /// </summary>
        public void BeginTransfer(FileTransferResponse fileTransferResponse)
        {
            Thread receiveThread = new Thread(() => BeginFileTransfer(fileTransferResponse));
            receiveThread.Name = "Begin File Transfer Thread.";
            receiveThread.Start();
        }

        /// <summary>
        /// The thread is recorded under the session id so ClearSession can abort it; Hashtable.Add
        /// throws if the session already has a listener recorded.
        /// </summary>
        public void BeginReceive(FileTransferResponse fileTransferResponse, int port)
        {
            log.Info("File Receive Thread Started for IP : " + fileTransferResponse.IPAddress);
            Thread receiveThread = new Thread(() => ReceivePackets(fileTransferResponse, port));
            receiveThread.Name = "Begin Packet Receving Thread.";
            receiveThread.Start();

            activeReceiveThreads.Add(fileTransferResponse.SessionId.ToString(), receiveThread);
        }

        /// <summary>
        /// Sender-side registration that BeginFileTransfer depends on, since it ignores sessions
        /// missing from activeTransfers; the port stored here is where the sender later listens for
        /// replies. A repeated session id makes Hashtable.Add throw.
        /// </summary>
        public void InitateSession(FileTransferRequest fileTransferRequest, String filePath)
        {
            FileTransferInfo fileTransferInfo = new FileTransferInfo();
            fileTransferInfo.TotalChunks = fileTransferRequest.TotalChunks;
            fileTransferInfo.FileName = filePath;
            fileTransferInfo.FileSize = fileTransferRequest.FileSize;
            fileTransferInfo.SessionId = fileTransferRequest.SessionId;
            fileTransferInfo.RemoteJID = fileTransferRequest.To;
            fileTransferInfo.LocalPort = fileTransferRequest.Port;
            activeTransfers.Add(fileTransferRequest.SessionId.ToString(), fileTransferInfo);
        }

        /// <summary>
        /// Holds the activeTransfers lock while every chunk is sent and the listener is started, so
        /// ClearSession cannot remove the session partway through this setup.
        /// </summary>
        private void BeginFileTransfer(FileTransferResponse fileTransferResponse)
        {
            lock (activeTransfers)
            {
                FileTransferInfo fileTransferInfo = (FileTransferInfo)(activeTransfers[fileTransferResponse.SessionId.ToString()]);
                if (fileTransferInfo != null)
                {
                    // The peer's endpoint comes from its response; IPAddress.Parse throws on text
                    // that is not an IP address.
                    fileTransferInfo.ReceiverIP = new IPEndPoint(IPAddress.Parse(fileTransferResponse.IPAddress), fileTransferResponse.IPPort);
                    SendData(fileTransferResponse.SessionId);
                    // Listening starts only after all chunks have gone out, on the local port
                    // recorded by InitateSession.
                    BeginReceive(fileTransferResponse, fileTransferInfo.LocalPort);
                }
            }
        }

        /// <summary>
        /// Blocks on the UDP socket, decodes each datagram and dispatches it by message type; the
        /// loop has no exit of its own and ends when ClearSession aborts the thread, after which
        /// the finally block closes the socket.
        /// </summary>
        public void ReceivePackets(FileTransferResponse fileTransferResponse, int port)
        {
            IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Parse(fileTransferResponse.IPAddress),
                fileTransferResponse.IPPort);

            UdpClient listener = new UdpClient(port);
            // Requests a 100 MiB (104857600-byte) socket receive buffer, leaving room for the
            // unpaced burst of datagrams that SendData produces.
            listener.Client.ReceiveBufferSize = 104857600;

            try
            {
            while (true)
            {
                try
                {
                    log.Info("Listening Started On IP : " + fileTransferResponse.IPAddress);
                    // Receive overwrites remoteEndPoint with the actual source of each datagram,
                    // which the later log lines report.
                    Byte[] data = listener.Receive(ref remoteEndPoint);
                    log.Info("Packet Received");
                    MessageProcessor messageProcessor = new MessageProcessor();
                    MessagePacketInfo messagePacketInfo = messageProcessor.Deserialize(data);
                    log.Info("Parsing Received Packet From IP : " + remoteEndPoint.Address.ToString());
                    
                    //Prevent Parsing Packets from other sessions.
                    if (messagePacketInfo != null && messagePacketInfo.Id >= 0 && activeTransfers[messagePacketInfo.SessionId.ToString()] == null)
                    {
                        // Only packets with a non-negative id are dropped for unknown sessions;
                        // control packets built with id -1, such as EndSession and
                        // ReSendMissingPackets, pass through even when the session is gone.
                        continue;
                    }

                    if (messagePacketInfo != null)
                    {
                        // Chunk saving and resending are moved to a new thread per packet; every
                        // other type is handled inline on this listener thread.
                        Thread runProcessing = null;
                        
                        log.Info("Message Type : " + messagePacketInfo.EnRequestType.ToString());

                        switch (messagePacketInfo.EnRequestType)
                        {
                            case En_Message_Type.ChunkTransfer:

                                // Each lambda captures the messagePacketInfo declared inside this
                                // loop pass, so every worker thread gets its own packet.
                                if (runProcessing == null)
                                    runProcessing = new Thread(() => SaveData(messagePacketInfo));

                                runProcessing.Name = "Data Received Thread.";
                                break;

                            case En_Message_Type.ACK:
                                log.Info("ACK Received IP : " + remoteEndPoint.Address.ToString());
                                // On the sender no outstanding-id table exists, so each ACK adds
                                // one to ChunksReceived until it reaches TotalChunks, raising
                                // OnDataReceived for progress.
                                UpdateChunkTransferStatus(messagePacketInfo.SessionId);

                                break;

                            //Receive File.
                            case En_Message_Type.EndSession:
                                //First check if file packets were read completly to the disk.
                                FileTransferInfo transferInfo = (FileTransferInfo)activeTransfers[messagePacketInfo.SessionId.ToString()];
                                
                                if (transferInfo != null)
                                {
                                    // When every expected id has been received, TransferVerified
                                    // is sent before ClearSession because SendACK finds the peer's
                                    // endpoint only while the session is still in activeTransfers.
                                    if (ValidateData(messagePacketInfo.SessionId))
                                    {
                                        SendACK(messagePacketInfo.SessionId, messagePacketInfo.Id, En_Message_Type.TransferVerified);                                        
                                        ClearSession(messagePacketInfo.SessionId);
                                        OnTransferCompleted.Invoke(transferInfo);
                                    }
                                    else
                                    {
                                        // Otherwise asks the sender for up to 100 outstanding ids;
                                        // since SendTransferCompleted repeats EndSession every
                                        // second while its session is active, this check runs
                                        // again once resent chunks arrive.
                                        SendMissingPacketsRequest(messagePacketInfo.SessionId);
                                    }
                                }
                                else
                                {
                                    OnTransferCompleted.Invoke(transferInfo);
                                    ClearSession(messagePacketInfo.SessionId);
                                    SendACK(messagePacketInfo.SessionId, messagePacketInfo.Id, En_Message_Type.TransferVerified);
                                }

                                break;

                            case En_Message_Type.TransferVerified:
                                log.Info("Receive Terminated.");
                                // Looked up before ClearSession, which removes the entry, so the
                                // completion handlers still receive the transfer details.
                                FileTransferInfo fileTransferInfo = (FileTransferInfo)activeTransfers[messagePacketInfo.SessionId.ToString()];
                                OnTransferCompleted.Invoke(fileTransferInfo);
                                ClearSession(messagePacketInfo.SessionId);
                                break;

                            //Send Missing Packets.
                            case En_Message_Type.ReSendMissingPackets:
                                // Resending reads the file from disk, so it runs on its own thread
                                // and does not hold up the listener.
                                if (runProcessing == null)
                                    runProcessing = new Thread(() => ResendMissingPackets(messagePacketInfo));

                                runProcessing.Name = "Resend Request Thread.";
                                break;
                        }

                        if (runProcessing != null)
                        {
                            runProcessing.Start();
                        }
                    }
                }
                catch (IOException){ }
                catch (SocketException){ }
            }
            }
            finally
            {
                listener.Close();
            }
        }

        /// <summary>
        /// Aborts the session's listener and removes the session from every table; with its
        /// packetsReceived entry gone, WriteFile's loop stops on its next pass. An unknown session
        /// id does nothing.
        /// </summary>
        public void ClearSession(Guid sessionId)
        {
            FileTransferInfo fileTransferInfo = (FileTransferInfo)activeTransfers[sessionId.ToString()];
            if (fileTransferInfo != null)
            {
                Thread receiveThread = (Thread)activeReceiveThreads[fileTransferInfo.SessionId.ToString()];
              
                    if (receiveThread != null)
                    {
                        // Thread.Abort raises ThreadAbortException in ReceivePackets, which its
                        // IOException and SocketException handlers do not catch, so its finally
                        // block closes the UDP socket.
                        receiveThread.Abort();
                    }
                    
                    lock (activeReceiveThreads)
                    {
                        activeReceiveThreads.Remove(fileTransferInfo.SessionId.ToString());
                    }
                lock (activeTransfers)
                {
                    activeTransfers.Remove(sessionId.ToString());
                    completedThreads.Remove(sessionId.ToString());
                    packetsReceived.Remove(sessionId.ToString());
                    dataPackets.Remove(sessionId.ToString());
                }
            }
        }

        /// <summary>
        /// The id arrives as an object: ToString is used for the lookup and then it is unboxed to
        /// Guid, which throws InvalidCastException for anything else. Cancellation handlers run
        /// before the session is cleared, so they still see its data.
        /// </summary>
        public void CancelTransfer(Object sessionId)
        {
            FileTransferInfo fileTransferInfo = (FileTransferInfo)activeTransfers[sessionId.ToString()];
            if (fileTransferInfo != null)
            {
                OnTransferCancelled.Invoke(fileTransferInfo);
            }

            ClearSession((Guid)sessionId);
        }

        /// <summary>
        /// Sends a packet with no data to the session's recorded endpoint, and nothing once the
        /// session has been removed.
        /// </summary>
        public void SendACK(Guid sessionId, int Id, En_Message_Type messageType)
        {
            if (activeTransfers.Contains(sessionId.ToString()))
            {
                MessagePacketInfo messagePacketInfo = new MessagePacketInfo(Id, null, sessionId, messageType);
                FileTransferInfo fileTransferInfo = (FileTransferInfo)activeTransfers[sessionId.ToString()];
                Send(messagePacketInfo, fileTransferInfo.ReceiverIP);
            }
        }

        /// <summary>
        /// Reads the file front to back and sends each chunk as its own datagram numbered from 0,
        /// with no pacing and no waiting for ACKs; a 20000-byte file sends three datagrams.
        /// </summary>
        public void SendData(Guid sessionId)
        {
            FileTransferInfo fileTransferInfo = (FileTransferInfo)activeTransfers[sessionId.ToString()];
            if (fileTransferInfo != null)
            {
                FileInfo fileInfo = new FileInfo(fileTransferInfo.FileName);
                FileStream fileStream = new FileStream(fileTransferInfo.FileName, FileMode.Open, FileAccess.Read);

                int offset = 0;
                int chunkNo = 0;
                while (offset < fileStream.Length)
                {
                    int chunkSize = FILE_CHUNK_DATA_SIZE;

                    if ((fileStream.Length - offset) < FILE_CHUNK_DATA_SIZE)
                    {
                        // The last chunk is trimmed to the remaining bytes, e.g. 20000 - 16328 =
                        // 3672.
                        chunkSize = (int)(fileStream.Length - offset);
                    }

                    byte[] data = new byte[chunkSize];
                    fileStream.Read(data, 0, chunkSize);
                    // Advances by the full chunk size even after a short last chunk, which pushes
                    // offset past the length and ends the loop.
                    offset += FILE_CHUNK_DATA_SIZE;

                    MessagePacketInfo messagePacketInfo = new MessagePacketInfo(chunkNo, data, sessionId, En_Message_Type.ChunkTransfer);
                    Send(messagePacketInfo, fileTransferInfo.ReceiverIP);
                    chunkNo++;
                }

                fileStream.Close();
            }
        }

        /// <summary>
        /// The payload is the comma-separated ASCII id list built by SendMissingPacketsRequest;
        /// each listed chunk is read again from its offset and sent as a fresh ChunkTransfer.
        /// Exceptions are swallowed and the file is closed in the finally block.
        /// </summary>
        public void ResendMissingPackets(MessagePacketInfo messagePacketInfo)
        {
            FileStream fileStream = null;
            try
            {
                if (activeTransfers.Contains(messagePacketInfo.SessionId.ToString()))
                {
                    String chunksList = ASCIIEncoding.ASCII.GetString(messagePacketInfo.Data, 0, messagePacketInfo.Data.Length);
                    if (!String.IsNullOrEmpty(chunksList))
                    {
                        Thread completedThread = (Thread)completedThreads[messagePacketInfo.SessionId.ToString()];
                       
                        if (completedThread != null)
                        {
                            completedThread.Suspend();
                        }
                        FileTransferInfo fileTransferInfo = (FileTransferInfo)activeTransfers[messagePacketInfo.SessionId.ToString()];
                        if (fileTransferInfo != null)
                        {
                            FileInfo fileInfo = new FileInfo(fileTransferInfo.FileName);
                            fileStream = new FileStream(fileTransferInfo.FileName, FileMode.Open, FileAccess.Read);

                            // The trailing comma leaves an empty last entry, e.g. "4,7," splits
                            // into "4", "7" and "", and the empty check below skips it.
                            String[] chunks = chunksList.Split(',');

                            for (int i = 0; i < chunks.Length; i++)
                            {
                                if (!String.IsNullOrEmpty(chunks[i]))
                                {
                                    // Chunk 4 starts at 4 * 8164 = 32656.
                                    int offset = Convert.ToInt32(chunks[i]) * FILE_CHUNK_DATA_SIZE;
                                    fileStream.Seek(offset, SeekOrigin.Begin);

                                    int chunkSize = FILE_CHUNK_DATA_SIZE;

                                    // Shortens the read when the requested chunk is the last,
                                    // partial one.
                                    if ((fileStream.Length - fileStream.Position) < FILE_CHUNK_DATA_SIZE)
                                    {
                                        chunkSize = (int)(fileStream.Length - fileStream.Position);
                                    }

                                    try
                                    {
                                        byte[] data = new byte[chunkSize];
                                        fileStream.Read(data, 0, chunkSize);
                                        MessagePacketInfo chunkPacketInfo = new MessagePacketInfo(Convert.ToInt32(chunks[i]), data, messagePacketInfo.SessionId, En_Message_Type.ChunkTransfer);
                                        Send(chunkPacketInfo, fileTransferInfo.ReceiverIP);
                                    }
                                    catch (Exception)
                                    { }
                                }
                            }

                            if (completedThread != null)
                            {
                                completedThread.Resume();
                            }
                        }
                    }
                }
            } catch (Exception) { }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// Receiver-side registration: the endpoint from the request is where ACKs and
        /// missing-chunk requests are sent. It then builds the table of outstanding ids and starts
        /// WriteFile on its own thread with the boxed session id.
        /// </summary>
        public void AcceptFileTransfer(FileTransferRequest fileTransferRequest)
        {
            FileTransferInfo tranferInfo = new FileTransferInfo();
            tranferInfo.FileName = fileTransferRequest.FileName;
            tranferInfo.FileSize = fileTransferRequest.FileSize;
            tranferInfo.TotalChunks = fileTransferRequest.TotalChunks;
            tranferInfo.SessionId = fileTransferRequest.SessionId;
            tranferInfo.RemoteJID = fileTransferRequest.From;
            tranferInfo.ReceiverIP = new IPEndPoint(IPAddress.Parse(fileTransferRequest.IpAddress), fileTransferRequest.Port);
            activeTransfers.Add(tranferInfo.SessionId.ToString(), tranferInfo);
            CreatePacketValidationList(tranferInfo.SessionId, tranferInfo.TotalChunks);
            Thread fileWriterThread = new Thread(WriteFile);
            fileWriterThread.Name = "Write File Thread.";
            fileWriterThread.Start(tranferInfo.SessionId);
        }

        /// <summary>
        /// Runs on a worker thread for each received chunk. A chunk whose id is still outstanding
        /// is queued for WriteFile, ACKed and removed from the outstanding ids; a duplicate or
        /// unexpected id is ACKed and counted toward progress but not queued.
        /// </summary>
        public void SaveData(MessagePacketInfo messagePacketInfo)
        {
            if (activeTransfers.Contains(messagePacketInfo.SessionId.ToString()))
            {
                Hashtable packetsIdReceived = (Hashtable)packetsReceived[messagePacketInfo.SessionId.ToString()];
                
                if (packetsIdReceived != null)
                {
                    // Ids are removed once received, so copies that arrive again after a resend
                    // fail this check and are not written twice.
                    if (packetsIdReceived.Contains(messagePacketInfo.Id.ToString()))
                    {
                        FileTransferInfo fileTransferInfo = (FileTransferInfo)activeTransfers[messagePacketInfo.SessionId.ToString()];
                        // WriteFile dequeues from the same queue on its own thread, so both sides
                        // lock it.
                        lock (fileTransferInfo.DataPackets)
                        {
                            fileTransferInfo.DataPackets.Enqueue(messagePacketInfo);
                        }

                        SendACK(messagePacketInfo.SessionId, messagePacketInfo.Id, En_Message_Type.ACK);
                        UpdateChunkTransferStatus(messagePacketInfo.SessionId);
                        UpdatePacketReceived(messagePacketInfo.SessionId, messagePacketInfo.Id);
                        return;
                    }
                }
                
                UpdateChunkTransferStatus(messagePacketInfo.SessionId);
                SendACK(messagePacketInfo.SessionId, messagePacketInfo.Id, En_Message_Type.ACK);
            }
        }

        //Check if all packets are written to the memory.
        public Boolean ValidateData(Guid sessionId)
        {
            // True only when the outstanding-id table exists and is empty; an unknown or cleared
            // session gives false. It tracks ids queued by SaveData, not bytes already written by
            // WriteFile.
            Hashtable packetsIdReceived = (Hashtable)packetsReceived[sessionId.ToString()];
            if (packetsIdReceived != null && packetsIdReceived.Count <= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lists at most 100 outstanding ids, each followed by a comma, e.g. "3,9,"; Hashtable key
        /// order is unspecified, so which ids make the 100 can vary. An empty table sends an empty
        /// list, which ResendMissingPackets ignores.
        /// </summary>
        public void SendMissingPacketsRequest(Guid sessionId)
        {
            Hashtable packetsIdReceived = (Hashtable)packetsReceived[sessionId.ToString()];
            StringBuilder missingChunks = new StringBuilder();
            int listedCount = 0;
            if (packetsIdReceived != null)
            {
                foreach (String packetsId in packetsIdReceived.Keys)
                {
                    if (listedCount == 100)
                        break;
                    listedCount++;
                    missingChunks.Append(packetsId + ",");
                }


                // Id -1 lets the request pass ReceivePackets' filter for non-negative ids.
                MessagePacketInfo messagePacketInfo = new MessagePacketInfo
                    (-1, ASCIIEncoding.ASCII.GetBytes(missingChunks.ToString()), sessionId, En_Message_Type.ReSendMissingPackets);

                FileTransferInfo fileTransferInfo = (FileTransferInfo)activeTransfers[sessionId.ToString()];
                Send(messagePacketInfo, fileTransferInfo.ReceiverIP);
            }
        }

        /// <summary>
        /// The chunkSize parameter is the chunk count: ids "0" up to below it are added as
        /// outstanding, so 3 gives "0", "1", "2" and a fractional 2.5 gives the same three. A
        /// repeated session id makes Hashtable.Add throw.
        /// </summary>
        public void CreatePacketValidationList(Guid sessionId, double chunkSize)
        {
            Hashtable PacketsIdReceived = new Hashtable();
            for (int i = 0; i < chunkSize; i++)
            {
                PacketsIdReceived.Add(i.ToString(), "");
            }

            packetsReceived.Add(sessionId.ToString(), PacketsIdReceived);
        }

        /// <summary>
        /// With an outstanding-id table, progress is TotalChunks minus what is still outstanding,
        /// e.g. 10 - 3 = 7; without one each call adds one. Updates and OnDataReceived stop once
        /// ChunksReceived reaches TotalChunks, and Invoke requires a subscriber, since invoking an
        /// event with none throws.
        /// </summary>
        public void UpdateChunkTransferStatus(Guid sessionId)
        {
            FileTransferInfo fileTransferInfo = (FileTransferInfo)activeTransfers[sessionId.ToString()];
            if (fileTransferInfo != null)
            {
                if (fileTransferInfo.ChunksReceived < fileTransferInfo.TotalChunks)
                {
                    Hashtable packetsIdReceived = (Hashtable)packetsReceived[sessionId.ToString()];
                    if (packetsIdReceived != null)
                    {
                        fileTransferInfo.ChunksReceived = fileTransferInfo.TotalChunks - packetsIdReceived.Count;
                    }
                    else
                    {
                        fileTransferInfo.ChunksReceived += 1;
                    }

                    OnDataReceived.Invoke(fileTransferInfo);
                }
            }
        }

        /// <summary>
        /// Locks the per-session table because several SaveData threads can remove ids at once.
        /// </summary>
        public void UpdatePacketReceived(Guid sessionId, int packetId)
        {
            Hashtable packetsIdReceived = (Hashtable)packetsReceived[sessionId.ToString()];
            if (packetsIdReceived != null)
            {
                lock (packetsIdReceived)
                {
                    packetsIdReceived.Remove(packetId.ToString());
                }
            }
        }

        /// <summary>
        /// Each datagram goes out on a new socket bound to the configured DefaultFileReceivePort,
        /// so packets leave from that fixed port; ReuseAddress lets the bind succeed while another
        /// socket holds the port.
        /// </summary>
        public void Send(MessagePacketInfo messagePacketInfo, IPEndPoint ip)
        {
            byte[] data = messageProcessor.Serialize(messagePacketInfo);
            UdpClient sender = new UdpClient();
            sender.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            sender.Client.Bind(new IPEndPoint(IPAddress.Any, Settings.Default.DefaultFileReceivePort));
            sender.Connect(ip);
            sender.Send(data, data.Length);
            sender.Client.Close();
            sender.Close();
        }

        /// <summary>
        /// Same as the other overload but binds to the given port and returns the local address
        /// that Connect picked for reaching ip, since LocalEndPoint reports the chosen interface
        /// only after connecting.
        /// </summary>
        public String Send(MessagePacketInfo messagePacketInfo, IPEndPoint ip, int port)
        {
            byte[] data = messageProcessor.Serialize(messagePacketInfo);
            UdpClient sender = new UdpClient();
            sender.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            sender.Client.Bind(new IPEndPoint(IPAddress.Any, port));
            sender.Connect(ip);
            sender.Send(data, data.Length);
            String localIp = ((IPEndPoint)sender.Client.LocalEndPoint).Address.ToString();
            sender.Client.Close();
            sender.Close();
            
            return localIp;
        }

        /// <summary>
        /// Repeats EndSession every 1000 ms for as long as the session stays in activeTransfers,
        /// i.e. until ClearSession removes it, so the caller's thread is blocked for that whole
        /// time.
        /// </summary>
        public void SendTransferCompleted(Object sessionId)
        {
            while (activeTransfers.Contains(sessionId.ToString()))
            {
                MessagePacketInfo messagePacketInfo = new MessagePacketInfo(-1, null, new Guid(sessionId.ToString()), En_Message_Type.EndSession);
                FileTransferInfo fileTransferInfo = (FileTransferInfo)activeTransfers[sessionId.ToString()];
                Send(messagePacketInfo, fileTransferInfo.ReceiverIP);
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Writer thread: picks an unused name in the download folder, then writes each dequeued
        /// chunk at id * 8164, so chunks arriving out of order still land in place. It stops when
        /// ClearSession removes the outstanding-id table, or when every id has arrived and the
        /// queue is empty, in which case it sends TransferVerified and raises OnTransferCompleted
        /// itself.
        /// </summary>
        public void WriteFile(Object sessionId)
        {
            FileTransferInfo fileTransferInfo = (FileTransferInfo)activeTransfers[sessionId.ToString()];
            TimerCallback timeCallBack = new TimerCallback(ResendTimer);
            TimerObject stateObj = new TimerObject();
            Timer resendTimer = null;
            String downloadFolderPath = Utility.GetDownloadFolderPath();
            if (fileTransferInfo != null)
            {
                String baseFileName = Path.GetFileName(fileTransferInfo.FileName);
                String fileName = baseFileName;
                int copyNumber = 2;
                while (true)
                {
                    // The folder path is joined without a separator, so it must already end with
                    // one; with "a.txt" taken the name becomes "(2) a.txt", then "(3) a.txt".
                    if (File.Exists(downloadFolderPath + fileName))
                    {
                        fileName = "(" + copyNumber.ToString() + ") " + baseFileName;
                        copyNumber++;
                    }
                    else
                    {
                        break;
                    }
                }
                // CreateNew throws if a file with the chosen name appears after the existence
                // check.
                FileStream fileStream = new FileStream(downloadFolderPath + fileName, FileMode.CreateNew, FileAccess.Write);

                while (true)
                {
                    // The whole pass runs under the queue lock, and the nested lock below is
                    // re-entrant on the same thread.
                    lock (fileTransferInfo.DataPackets)
                    {
                        Hashtable packetsIdReceived = (Hashtable)packetsReceived[sessionId.ToString()];
                        if (packetsIdReceived == null)
                        {
                            break;
                        }
                        // Writing pauses while stateObj.Started is set, i.e. while a resend timer
                        // is pending.
                        if (fileTransferInfo != null && fileTransferInfo.DataPackets.Count > 0 && !stateObj.Started)
                        {
                            MessagePacketInfo messagePacketInfo = null;
                            Console.WriteLine("Writer: " + (!stateObj.Started).ToString());
                            lock (fileTransferInfo.DataPackets)
                            {
                                messagePacketInfo = fileTransferInfo.DataPackets.Dequeue();
                            }

                            if (messagePacketInfo != null)
                            {
                                if (messagePacketInfo.SessionId.ToString() == sessionId.ToString())
                                {
                                    int offset = messagePacketInfo.Id * FILE_CHUNK_DATA_SIZE;
                                    fileStream.Seek(offset, SeekOrigin.Begin);
                                    fileStream.Write(messagePacketInfo.Data, 0, messagePacketInfo.Data.Length);
                                    fileStream.Flush();
                                    // Goes straight to the next pass so the mismatch log line
                                    // below is printed only for a packet from another session.
                                    continue;
                                }
                            }
                            Console.WriteLine(messagePacketInfo.SessionId.ToString() + "==" + sessionId.ToString());
                        }
                        // If packets are still missing, start a timer that requests them
                        // again after the timeout period.
                        else if (packetsIdReceived != null && packetsIdReceived.Count > 0)
                        {
                            // Arms a single 10000 ms timer with no period (Timeout.Infinite);
                            // Started blocks new timers and writes until ResendTimer clears it,
                            // after which another timer can be armed if ids are still outstanding.
                            if (!stateObj.Started)
                            {
                                stateObj.Started = true;
                                stateObj.SessionId = (Guid)sessionId;
                                resendTimer = new Timer(timeCallBack, stateObj, 10000, Timeout.Infinite);
                            }
                        }
                        else if (packetsIdReceived.Count <= 0 && fileTransferInfo != null && fileTransferInfo.DataPackets.Count <= 0)
                        {
                            // Completion is confirmed through AppController.BeginSend rather than
                            // over UDP.
                            FileTransferResponse fileTransferResponse = new FileTransferResponse();
                            fileTransferResponse.To = fileTransferInfo.RemoteJID;
                            fileTransferResponse.SessionId = (Guid)sessionId;
                            fileTransferResponse.MessageType = En_Message_Type.TransferVerified;
                            AppController.Instance.BeginSend(fileTransferResponse);
                            // The local fileTransferInfo remains usable for the event after its
                            // table entry is removed.
                            ClearSession((Guid)sessionId);
                            OnTransferCompleted.Invoke(fileTransferInfo);
                            break;
                        }
                    }
                }

                fileStream.Close();
                // Keeps the timer referenced until the loop has finished, so the garbage collector
                // cannot reclaim it before it fires.
                GC.KeepAlive(resendTimer);
            }
        }

        /// <summary>
        /// Thread-pool timer callback: sends the missing-chunk request, then clears Started so
        /// WriteFile resumes writing and may arm another timer.
        /// </summary>
        private void ResendTimer(Object val)
        {
            TimerObject stateObj = (TimerObject)val;
            SendMissingPacketsRequest(stateObj.SessionId);
            stateObj.Started = false;
            Console.WriteLine("Timer: " + stateObj.Started.ToString());
        }

        /// <summary>
        /// Returns null for a session that was never registered or has been cleared.
        /// </summary>
        public FileTransferInfo GetActiveSession(Guid sessionID)
        {
            return (FileTransferInfo)activeTransfers[sessionID.ToString()];
        }

    }
}
