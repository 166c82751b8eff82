using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
namespace Raldatro.DrareTro.Core.SASL.SSPI
{
    /// <summary>
    /// Use this class to do Authentication using Security Support Provider Interface (SSPI)
    /// 
    /// Uses Windows SSPI to generate token for authenticate the user using the current user's credentials
    /// </summary>
    internal class SspiHelper : IDisposable
    {

        [DllImport("security.dll", EntryPoint = "AcceptSecurityContext")]
        private static extern int AcceptSecurityContext(
            IntPtr hCredential,
            // handle to the credentials


            IntPtr hContext,
            // handle of partially formed context (NULL on first call)


            IntPtr input,
            // pointer to SecBufferDesc structure that contains

            // the input buffers
            int fContextReq,
            // required attributes

            int targetDataRep,
            // data representation (byte ordering) on target

            IntPtr hNewContext,
            // receives a new context handle


            IntPtr output,
            // pointer to SecBufferDesc structure to receive

            // the output buffers
            out int fContextAttr,
            // receives the returned attributes

            out long tsTimeStamp             // receives the expiration time of the context
            );

        [DllImport("security.dll", EntryPoint = "AcquireCredentialsHandle")]
        private static extern int AcquireCredentialsHandle(
            string principal,
            // name of principal

            string package,
            // name of package

            int fCredentialUse,
            // flags indicating use

            IntPtr logonID,
            // pointer to logon ID (not used)

            IntPtr authData,
            // pointer to package-specific auth data

            IntPtr getKeyFn,
            // pointer to GetKey function

            IntPtr getKeyArgument,
            // value to pass to GetKey function

            IntPtr hCredential,
            // receives the returned credential handle

            out long tsExpiry        // receives the credential expiration time

            );
        [DllImport("security.dll", EntryPoint = "CompleteAuthToken")]
        private static extern int CompleteAuthToken(IntPtr phContext, IntPtr pToken);

        [DllImport("security.dll", EntryPoint = "DeleteSecurityContext")]
        private static extern int DeleteSecurityContext(IntPtr hContext);

        [DllImport("security.dll", EntryPoint = "EnumerateSecurityPackages")]
        private static extern int EnumerateSecurityPackages(
            out int numPackages,
            // receives number of supported packaged

            out IntPtr packageInfo   // pointer to array of SecPkgInfo structures

            );

        [DllImport("security.dll", EntryPoint = "FreeContextBuffer")]
        private static extern int FreeContextBuffer(IntPtr contextBuffer);

        [DllImport("security.dll", EntryPoint = "FreeCredentialsHandle")]
        private static extern int FreeCredentialsHandle(IntPtr hCredential);

        [DllImport("Advapi32.dll", EntryPoint = "GetUserNameW")]
        private static extern int GetUserNameW(
            IntPtr buffer,
            // buffer for user name or ANSI string

            ref int size     // size of buffer

            );

        [DllImport("security.dll", EntryPoint = "ImpersonateSecurityContext")]
        private static extern int ImpersonateSecurityContext(IntPtr hContext);

        [DllImport("security.dll", EntryPoint = "InitializeSecurityContext")]
        private static extern int InitializeSecurityContext(
            IntPtr hCredential,
            // handle to the creds

            IntPtr hContext,
            // handle of partially formed context (NULL on first call)

            string pszTargetName,
            // name of target of context

            int fContextReq,
            // required attributes

            int Reserved1,
            // reserved

            int TargetDataRep,
            // data representation (byte ordering) on target

            IntPtr pInput,
            // pointer to SecBufferDesc structure that contains

            // the input buffers
            int Reserved2,
            // reserved

            IntPtr hNewContext,
            // receives a new context handle

            IntPtr pOutput,
            // pointer to SecBufferDesc structure to receive

            // the output buffers
            out int pfContextAttr,
            // receives the returned attributes

            out long tsExpiry // receives the expiration time

            );

        [DllImport("security.dll", EntryPoint = "QueryCredentialsAttributesW")]
        private static extern int QueryCredentialsAttributesW(IntPtr hCredential, int attribute, IntPtr pBuffer);

        [DllImport("security.dll", CharSet = CharSet.Unicode,
            EntryPoint = "QuerySecurityPackageInfoW")]
        private static extern int QuerySecurityPackageInfoW(string packageName, out IntPtr packageInfo);

        [DllImport("security.dll", EntryPoint = "RevertSecurityContext")]
        private static extern int RevertSecurityContext(IntPtr hContext);

        private const  int ISC_REQ_ALLOCATE_MEMORY = 0x00000100;
        /// <summary>
        /// This is the only status that GenerateServerContext maps to a false result instead of an
        /// exception.
        /// </summary>
        private const int SEC_E_LOGON_DENIED = unchecked((int)0x8009030c);
        public const int SEC_E_OK = 0;
        /// <summary>
        /// These are positive informational codes; each tells the caller whether to complete the
        /// token, continue the exchange, or both.
        /// </summary>
        private const int SEC_I_COMPLETE_AND_CONTINUE = 0x00090314,
                          SEC_I_COMPLETE_NEEDED = 0x00090313,
                          SEC_I_CONTINUE_NEEDED = 0x00090312;
        private const int SECBUFFER_DATA = 1,
                          SECBUFFER_EMPTY = 0,
                          SECBUFFER_TOKEN = 2;
        private const int SECBUFFER_VERSION = 0;
        private const int SECPKG_CRED_ATTR_NAMES = 1,
                          SECPKG_CRED_ATTR_SSI_PROVIDER = 2;
        private const int SECPKG_CRED_BOTH = 3,
                          SECPKG_CRED_DEFAULT = 4,
                          SECPKG_CRED_INBOUND = 0x1,
                          SECPKG_CRED_OUTBOUND = 2;
        private const int SECPKG_FLAG_IMPERSONATION = 0x100;
        private const int SECURITY_NATIVE_DREP = 0x00000010,
                          SECURITY_NETWORK_DREP = 0x00000000;
        private AuthState _authState;

        /// <summary>
        /// Initializes an instance of the SspiHelper class.
        /// </summary>
        /// <param name="packageName">Name of the package to use.</param>
        internal SspiHelper(string packageName)
        {
            _authState.fNewConversation = true;
            // Reads the package's max token size and impersonation flag before any exchange; on a
            // nonzero result both keep their defaults (0 and false), since the return code is not
            // checked here.
            GetPackageInfo(packageName);
        }

        private void AcquireCredentialHandle(int direction)
        {
            // Credentials are acquired only while a conversation is new; later rounds reuse the
            // same handle.
            if (_authState.fNewConversation == true)
            {
                // The handle lives in unmanaged memory so the native call can write into it;
                // Dispose frees it.
                _authState.hcred = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SecHandle)));
                long ts;
                int ret = AcquireCredentialsHandle(null, _packageName, direction, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, _authState.hcred, out ts);
                if (ret != SEC_E_OK)
                {
                    throw new Win32Exception(ret);
                }
                // This flag is recorded so Dispose calls FreeCredentialsHandle only when
                // acquisition succeeded, while the memory is freed either way.
                _authState.fHaveCredHandle = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            // The interlocked counter runs the cleanup only once, even if Dispose and the
            // finalizer or two threads race; later calls see a value above 1.
            if (Interlocked.Increment(ref _disposed) <= 1)
            {
                if (_authState.hcred != IntPtr.Zero)
                {
                    // The SSPI handle is released before the memory that holds it is freed.
                    if (_authState.fHaveCredHandle)
                    {
                        FreeCredentialsHandle(_authState.hcred);
                    }
                    Marshal.FreeHGlobal(_authState.hcred);
                    _authState.hcred = IntPtr.Zero;
                }
                if (_authState.hctxt != IntPtr.Zero)
                {
                    // The context is deleted before its storage is freed.
                    if (_authState.fHaveCtxHandle)
                    {
                        DeleteSecurityContext(_authState.hctxt);
                    }
                    Marshal.FreeHGlobal(_authState.hctxt);
                    _authState.hctxt = IntPtr.Zero;
                }
            }
        }

        private int _disposed;

        /// <summary>
        /// The finalizer releases the unmanaged handles when Dispose was never called.
        /// </summary>
        ~SspiHelper()
        {
            Dispose(false);
        }

        private string _packageName = string.Empty;

        /// <summary>
        /// Generates the client context token to send to the server based on the data from the server passed in.
        /// </summary>
        /// <param name="dataFromServer">Data to the protocol interface from a "server".</param>
        /// <param name="dataToServer">Resultant data to transmit to the "server".</param>
        /// <param name="isDone">Returns true when the authentication process is completed and no further processing is required.</param>
        /// <exception cref="Win32Exception">If an error occurs in the Win32 code.</exception>
        public void GenerateClientContext(byte[] dataFromServer, out byte[] dataToServer, ref bool isDone)
        {
            // This stays null until a token is produced; the finally block turns null into an
            // empty array, so callers never receive null.
            dataToServer = null;
            AcquireCredentialHandle(SECPKG_CRED_OUTBOUND);
            SecBuffer sb = new SecBuffer();
            sb.type = SECBUFFER_TOKEN;
            // The output buffer is sized to the package maximum. For example, with cbMaxToken
            // 12000, 12000 bytes are allocated and the package shrinks size to the bytes actually
            // written.
            sb.size = this.MaxTokenSize;
            SecBufferDesc sbd = new SecBufferDesc();
            sbd.version = SECBUFFER_VERSION;
            sbd.cBuffers = 1;
            IntPtr pBuffers = IntPtr.Zero;
            SecBuffer sbResponse = new SecBuffer();
            SecBufferDesc sbdIn = new SecBufferDesc();
            IntPtr pBuffersIn = IntPtr.Zero;
            try
            {
                sb.data = Marshal.AllocHGlobal(this.MaxTokenSize);
                sbd.secBuffers = Marshal.AllocHGlobal(Marshal.SizeOf(sb));
                Marshal.StructureToPtr(sb, sbd.secBuffers, false);
                // dataFromServer must not be null; an empty array means there is no input token.
                if (dataFromServer.Length > 0)
                {
                    sbResponse.type = SECBUFFER_TOKEN;
                    sbResponse.data = Marshal.AllocHGlobal(dataFromServer.Length);
                    sbResponse.size = dataFromServer.Length;
                    Marshal.Copy(dataFromServer, 0, sbResponse.data, dataFromServer.Length);
                }
                // The first round sends no input descriptor at all. Later rounds always send one,
                // even if the server token was empty and the buffer has size 0.
                if (_authState.fNewConversation == false)
                {
                    sbdIn.version = SECBUFFER_VERSION;
                    sbdIn.cBuffers = 1;
                    sbdIn.secBuffers = Marshal.AllocHGlobal(Marshal.SizeOf(sbResponse));
                    Marshal.StructureToPtr(sbResponse, sbdIn.secBuffers, false);
                    pBuffersIn = Marshal.AllocHGlobal(Marshal.SizeOf(sbdIn));
                    Marshal.StructureToPtr(sbdIn, pBuffersIn, false);
                }
                // Context handle storage is allocated once, reused across rounds, and freed in
                // Dispose.
                if (this._authState.hctxt == IntPtr.Zero)
                {
                    _authState.hctxt = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SecHandle)));
                }
                // A zero context on the first call starts a new context; later calls continue the
                // one stored in hctxt.
                IntPtr existingContext = _authState.fNewConversation == false ? _authState.hctxt : IntPtr.Zero;
                pBuffers = Marshal.AllocHGlobal(Marshal.SizeOf(sbd));
                Marshal.StructureToPtr(sbd, pBuffers, false);
                long ts;
                int contextAttr;

                int ret = InitializeSecurityContext(_authState.hcred, existingContext, "Raldatro.SSPI", 0,
                                                    0, SECURITY_NATIVE_DREP, pBuffersIn, 0, _authState.hctxt,
                                                    pBuffers, out contextAttr, out ts);

                // Negative results are errors. Positive results are informational continue or
                // complete codes and are handled below.
                if (ret < 0)
                {
                    throw new Win32Exception(ret);
                }

                // This is set only after a successful call, so Dispose deletes the context only
                // when one exists.
                _authState.fHaveCtxHandle = true;

                // With these statuses the output token has to go through CompleteAuthToken before
                // it is sent.
                if (SEC_I_COMPLETE_NEEDED == ret || SEC_I_COMPLETE_AND_CONTINUE == ret)
                {
                    int completeRet = CompleteAuthToken(_authState.hctxt, pBuffers);
                    if (completeRet != SEC_E_OK)
                    {
                        throw new InvalidOperationException("Complete Failed");
                    }
                }
                // From here on, calls continue this context instead of starting a new one.
                _authState.fNewConversation = false;

                // The package writes the real token length into the unmanaged copy of the buffer,
                // so it must be read back; the local struct still holds MaxTokenSize.
                sb = (SecBuffer)Marshal.PtrToStructure(sbd.secBuffers, typeof(SecBuffer));
                if (sb.size > 0)
                {
                    dataToServer = new byte[sb.size];
                    Marshal.Copy(sb.data, dataToServer, 0, sb.size);
                }
                // Negotiation is finished unless the package asks for another round. For example,
                // SEC_E_OK or SEC_I_COMPLETE_NEEDED means done, while SEC_I_CONTINUE_NEEDED or
                // SEC_I_COMPLETE_AND_CONTINUE means send the token and wait for a reply.
                isDone = ret != SEC_I_CONTINUE_NEEDED && !(SEC_I_COMPLETE_AND_CONTINUE == ret);
            }
            finally
            {
                // A nonzero data pointer here marks a buffer that was allocated and now has to be
                // released.
                if (sb.data != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(sb.data);
                }
                if (sbd.cBuffers > 0)
                {
                    Marshal.FreeHGlobal(sbd.secBuffers);
                }
                if (pBuffers != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pBuffers);
                }
                if (sbResponse.size > 0)
                {
                    Marshal.FreeHGlobal(sbResponse.data);
                }
                if (sbdIn.cBuffers > 0)
                {
                    Marshal.FreeHGlobal(sbdIn.secBuffers);
                }
                if (pBuffersIn != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pBuffersIn);
                }
                // This runs on the exception path too, so the out parameter is never null.
                if (dataToServer == null)
                {
                    dataToServer = new byte[0];
                }
            }
        }

        /// <summary>
        /// Generates the server context token to send to the client based on the data from the client passed in.
        /// </summary>
        /// <param name="dataFromClient">Data to the protocol interface from a "client".</param>
        /// <param name="dataToClient">Resultant data to transmit to the "client".</param>
        /// <param name="isDone">Returns true when the authentication process is completed and no further processing is required.</param>
        /// <exception cref="Win32Exception">If an error occurs in the Win32 code.</exception>
        public bool GenerateServerContext(byte[] dataFromClient, out byte[] dataToClient, ref bool isDone)
        {
            dataToClient = null;
            // Server side uses inbound credentials; they are acquired only on the first round.
            AcquireCredentialHandle(SECPKG_CRED_INBOUND);
            SecBuffer sb = new SecBuffer();
            sb.type = SECBUFFER_TOKEN;
            sb.size = this.MaxTokenSize;
            SecBufferDesc sbd = new SecBufferDesc();
            sbd.version = SECBUFFER_VERSION;
            sbd.cBuffers = 1;
            IntPtr pBuffers = IntPtr.Zero;
            SecBuffer sbResponse = new SecBuffer();
            SecBufferDesc sbdIn = new SecBufferDesc();
            IntPtr pBuffersIn = IntPtr.Zero;

            try
            {
                sb.data = Marshal.AllocHGlobal(this.MaxTokenSize);
                sbd.secBuffers = Marshal.AllocHGlobal(Marshal.SizeOf(sb));
                Marshal.StructureToPtr(sb, sbd.secBuffers, false);

                // Unlike the client side, an input descriptor is built only when the client
                // actually sent bytes; an empty array passes a null input.
                if (dataFromClient.Length > 0)
                {
                    sbResponse.type = SECBUFFER_TOKEN;
                    sbResponse.data = Marshal.AllocHGlobal(dataFromClient.Length);
                    sbResponse.size = dataFromClient.Length;
                    Marshal.Copy(dataFromClient, 0, sbResponse.data, dataFromClient.Length);
                    sbdIn.version = SECBUFFER_VERSION;
                    sbdIn.cBuffers = 1;
                    sbdIn.secBuffers = Marshal.AllocHGlobal(Marshal.SizeOf(sbResponse));
                    Marshal.StructureToPtr(sbResponse, sbdIn.secBuffers, false);
                    pBuffersIn = Marshal.AllocHGlobal(Marshal.SizeOf(sbdIn));
                    Marshal.StructureToPtr(sbdIn, pBuffersIn, false);
                }

                // Context handle storage is allocated once, reused across rounds, and freed in
                // Dispose.
                if (this._authState.hctxt == IntPtr.Zero)
                {
                    _authState.hctxt = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SecHandle)));
                }
                pBuffers = Marshal.AllocHGlobal(Marshal.SizeOf(sbd));
                Marshal.StructureToPtr(sbd, pBuffers, false);
                long ts;
                int contextAttr;
                // A zero context handle on the first round tells SSPI to start a new context;
                // later rounds pass the stored handle so the same context continues.
                int ret = AcceptSecurityContext(_authState.hcred, _authState.fNewConversation ? IntPtr.Zero : _authState.hctxt,
                                                pBuffersIn, 0,
                                                SECURITY_NATIVE_DREP, _authState.hctxt,
                                                pBuffers, out contextAttr, out ts);

                // A denied logon returns false instead of throwing, so the caller can reject the
                // user without an exception; fNewConversation stays unchanged in that case.
                if (ret == SEC_E_LOGON_DENIED) { return false; }
                // Negative results other than a denied logon are errors; positive results are
                // continue or complete codes.
                if (ret < 0)
                {
                    throw new Win32Exception(ret);
                }
                // This is set only after a successful call, so Dispose deletes the context only
                // when one exists.
                _authState.fHaveCtxHandle = true;
                // With these statuses the output token has to go through CompleteAuthToken before
                // it is sent.
                if (SEC_I_COMPLETE_NEEDED == ret || SEC_I_COMPLETE_AND_CONTINUE == ret)
                {
                    int completeRet = CompleteAuthToken(_authState.hctxt, pBuffers);
                    if (completeRet != SEC_E_OK)
                    {
                        throw new InvalidOperationException("Complete Failed");
                    }
                }
                // From here on, calls continue this context instead of starting a new one.
                _authState.fNewConversation = false;

                // The buffer is read back because the package wrote the real token length into the
                // unmanaged copy, not into the local struct.
                sb = (SecBuffer)Marshal.PtrToStructure(sbd.secBuffers, typeof(SecBuffer));
                if (sb.size > 0)
                {
                    dataToClient = new byte[sb.size];
                    Marshal.Copy(sb.data, dataToClient, 0, sb.size);
                }
                // Same rule as the client: only a continue status keeps the exchange open.
                isDone = ret != SEC_I_CONTINUE_NEEDED && !(SEC_I_COMPLETE_AND_CONTINUE == ret);
                // True means this round was accepted; isDone tells whether more rounds follow.
                return true;
            }
            finally
            {
                if (sb.data != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(sb.data);
                }
                if (sbd.cBuffers > 0)
                {
                    Marshal.FreeHGlobal(sbd.secBuffers);
                }
                if (pBuffers != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pBuffers);
                }
                if (sbResponse.size > 0)
                {
                    Marshal.FreeHGlobal(sbResponse.data);
                }
                if (sbdIn.cBuffers > 0)
                {
                    Marshal.FreeHGlobal(sbdIn.secBuffers);
                }
                if (pBuffersIn != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pBuffersIn);
                }
                if (dataToClient == null)
                {
                    // This runs on the exception path too, so the out parameter is never null.
                    dataToClient = new byte[0];
                }
            }
        }

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        /// <returns>The user associated with the current thread.</returns>
        /// <exception cref="Win32Exception">If an error occurs in the Win32 code.</exception>
        /// <exception cref="NotSupportedException">If the package is unable to do impersonation.</exception>
        public string GetName()
        {
            // Impersonation needs a context from a completed exchange and throws
            // NotSupportedException if the package lacks the impersonation capability.
            ImpersonateUser();
            string name;
            try
            {
                int size = 255;
                IntPtr p = Marshal.AllocHGlobal(size);
                GetUserNameW(p, ref size);
                name = Marshal.PtrToStringUni(p);
                Marshal.FreeHGlobal(p);
            }
            finally
            {
                // The revert is in finally so the thread does not keep the impersonated identity
                // if reading the name throws.
                RevertImpersonation();
            }
            return name;
        }

        public string GetName2()
        {
            // Inbound credentials are acquired here only if no conversation has started yet.
            AcquireCredentialHandle(SECPKG_CRED_INBOUND);
            var result = string.Empty;
            NamesBuffer nb = new NamesBuffer();
            var pnb = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NamesBuffer)));
            Marshal.StructureToPtr(nb, pnb, true);
            // A nonzero result leaves the result as an empty string.
            if (QueryCredentialsAttributesW(_authState.hcred, SECPKG_CRED_ATTR_NAMES, pnb) == 0)
            {
                nb = (NamesBuffer)Marshal.PtrToStructure(pnb, typeof(NamesBuffer));
                result = Marshal.PtrToStringUni(nb.NameValue);
                // The name buffer is allocated by the package, so it is released with
                // FreeContextBuffer rather than FreeHGlobal.
                FreeContextBuffer(nb.NameValue);
            }
            Marshal.FreeHGlobal(pnb);
            return result;
        }

        /// <summary>
        /// Retrieves information about a specified security package.
        /// </summary>
        /// <remarks>This method is supported by all security packages. The pPackageInfo parameter of this function
        /// can be used to enumerate each package.There is no need to interact withthe security package directly.
        /// Also, you do not need to call the FreeContextBuffer function when you use the process described in this
        /// topic</remarks>
        /// <param name="packageName"></param>
        /// <returns>SEC_E_OK</returns>
        /// <exception cref="Win32Exception">If an error occurs in the Win32 code.</exception>
        public int GetPackageInfo(string packageName)
        {
            _packageName = packageName;

            IntPtr ppkgInfo;
            int ret = QuerySecurityPackageInfoW(_packageName, out ppkgInfo);
            if (ret == SEC_E_OK)
            {
                var pkgInfo = (SecPkgInfo)Marshal.PtrToStructure(ppkgInfo, typeof(SecPkgInfo));
                // The SECPKG_FLAG_IMPERSONATION bit (0x100) in the capabilities decides whether
                // GetName can impersonate.
                CanImpersonate = (pkgInfo.fCapabilities & SECPKG_FLAG_IMPERSONATION) == 0 ? false : true;
                MaxTokenSize = pkgInfo.cbMaxToken;
                // The needed fields are copied out before the package info buffer is released.
                FreeContextBuffer(ppkgInfo);
            }
            return ret;
        }

        /// <summary>
        /// Perform an impersonation.
        /// </summary>
        /// <exception cref="NotSupportedException">If the package is unable to do impersonation.</exception>
        private void ImpersonateUser()
        {
            if (!CanImpersonate)
                throw new NotSupportedException("Security Package is unable to impersonate");
            // This uses the stored context handle, so it must follow a successful exchange.
            int err = ImpersonateSecurityContext(_authState.hctxt);
            if (err != SEC_E_OK)
            {
                throw new Win32Exception(err);
            }
        }

        /// <summary>
        /// Revert the impersonated context.
        /// </summary>
        /// <exception cref="NotSupportedException">If the package is unable to do impersonation.</exception>
        /// <exception cref="Win32Exception">If an error occurs in the Win32 code.</exception>
        private void RevertImpersonation()
        {
            if (!CanImpersonate)
                throw new NotSupportedException("Security Package is unable to impersonate");
            // The revert uses the same context handle that was impersonated.
            int err = RevertSecurityContext(_authState.hctxt);
            if (err != SEC_E_OK)
            {
                throw new Win32Exception(err);
            }
        }

        /// <summary>
        /// Will return true if package supports impersonation.
        /// </summary>
        public bool CanImpersonate { get; set; }

        public int MaxTokenSize { get; set; }

        /// <summary>
        /// This is a single pointer that receives the name string allocated by the package.
        /// </summary>
        private struct NamesBuffer
        {
            public IntPtr NameValue;
        }
    }
}
