/*
 * Checks at run time that the executing assembly carries the expected public key token and a valid
 * strong-name signature, and throws when either check fails. VerifyAssembly picks the route: a
 * non-Mono runtime of major version 4 or above goes through ClrHost, which reaches a verifier
 * object through the CLR hosting COM interfaces, while any other runtime calls the mscoree export
 * directly. Both routes first compare the decoded token bytes and treat an assembly with no file
 * location as passing. They then gather any failure into one exception whose message names the
 * assembly. The static methods hand the exception, mostly with their local state, to
 * ExceptionLogger before rethrowing.
 */
namespace Downloads
{
    using System;
    using System.Security.Permissions;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;

    using System.Reflection;
    using System.Text;

#pragma warning disable 1591
    /// <summary>
    /// Holds only static routines; the empty public constructor is never needed to run a check.
    /// </summary>
    internal class StrongNameVerifier
    {
        /// <summary>
        /// Direct mscoree export used by ValidateStrongName. The U1 marshalling sends each bool as
        /// a single byte. ValidateStrongName treats the check as passed only when both the return
        /// value and the wasVerified output are true.
        /// </summary>
        [DllImport("mscoree.dll", EntryPoint = "StrongNameSignatureVerificationEx", CharSet = CharSet.Unicode)]
        internal static extern bool StrongNameSignatureVerificationEx(string filePath, [MarshalAs(UnmanagedType.U1)]bool forceVerification, [MarshalAs(UnmanagedType.U1)]ref bool wasVerified);

        public StrongNameVerifier()
        {
        }

        /// <summary>
        /// Resolves the type named Mono.Runtime; Type.GetType returns null when a name cannot be
        /// found, so a non-null result means the code runs on Mono.
        /// </summary>
        private static bool IsRunningOnMono()
        {
            try
            {
                return !object.ReferenceEquals((object)System.Type.GetType("Mono.Runtime"), (object)null);
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Callers learn the outcome only through an exception: a failed check throws, a passing
        /// one returns normally.
        /// </summary>
        internal static void VerifyAssembly()
        {
            string expectedToken = (string)null;
            try
            {
                // Base64 form of the public key token the assembly must carry; assigned inside the
                // try so the catch below can log it.
                expectedToken = "oz2CPro43bw=";
                // Only a non-Mono runtime of major version 4 or above takes the ClrHost route;
                // everything else falls through to ValidateStrongName.
                if (System.Environment.Version.Major >= 4)
                {
                    if (!StrongNameVerifier.IsRunningOnMono())
                    {
                        StrongNameVerifier.ClrHost.VerifyAssemblyViaClr(expectedToken);
                        // Returns so the export route below does not also run after the hosting
                        // route has passed.
                        return;
                    }
                }
                StrongNameVerifier.ValidateStrongName(expectedToken);
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, (object)expectedToken);
                throw;
            }
        }

        /// <summary>
        /// Verifies through the direct mscoree export. Every local is declared before the outer try
        /// so the catch at the end can log its value at the moment of failure.
        /// </summary>
        internal static void ValidateStrongName(string expectedToken)
        {
            Exception exception = (Exception)null;
            bool flag = false;
            byte[] numArray = null;
            byte[] publicKeyToken = null;
            int j = 0;
            bool verificationForced = false;
            string executingAssemblyPath = null;
            bool verifyResult = false;
            Exception caughtException = null;
            string message = null;
            string messagePrefix = null;
            string[] messageParts = null;
            try
            {
                exception = (Exception)null;
                flag = false;
                try
                {
                    // A null or empty token skips the key comparison, leaving only the signature
                    // check.
                    if (expectedToken != null && expectedToken.Length > 0)
                    {
                        numArray = Convert.FromBase64String(expectedToken);
                        if (numArray != null)
                        {
                            publicKeyToken = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
                            // Compares only as many bytes as the decoded token holds, from index
                            // zero; for a token of n bytes, bytes 0 to n-1 of the assembly's token
                            // must each match.
                            for(j=0; j<numArray.Length; j++)
                            {
                                if(numArray[j] != publicKeyToken[j]) {
                                    // Thrown inside the inner try, so the general catch below
                                    // keeps it as the cause added to the final message.
                                    throw new System.Exception("Public key mistmatch");
                                }
                            }
                        }
                    }
                    verificationForced = false;
                    executingAssemblyPath = Assembly.GetExecutingAssembly().Location;
                    // An empty Location means there is no file on disk to check, so the assembly
                    // counts as verified without calling the API.
                    if (executingAssemblyPath == null || executingAssemblyPath.Length == 0)
                    {
                        //Ignore failures for dynamically generated assemblies
                        flag = true;
                    }
                    else
                    {
                        // Asks for forced verification and passes only when the call returns true
                        // and also reports through the out flag that it verified.
                        verifyResult = StrongNameSignatureVerificationEx(executingAssemblyPath, true, ref verificationForced);
                        flag = verificationForced && verifyResult;
                        if (!flag)
                        {
                            // Carries both flags and the path so the log shows which of the two
                            // conditions failed.
                            throw new Exception(String.Format("Verification via API failed. Verified = {0}, Return={1}, Location={2}", verificationForced, verifyResult, executingAssemblyPath));
                        }
                    }
                }
                catch (DllNotFoundException)
                {
                    //Catch exceptions that caused due to absence of mscoree.dll API in non-windows CLR implementations
                    flag = true;
                }
                catch (System.Exception verifyException)
                {
                    // Keeps any other failure, such as the key mismatch or the API failure, as the
                    // cause; flag stays false, so the block below throws.
                    caughtException = verifyException;
                    exception = caughtException;
                }

                if (!flag) //if verification failed for any reason
                {
                    message = "Strong name validation for the assembly '" + Assembly.GetExecutingAssembly().GetName().Name +
                                           "'  failed. Assembly not strong-named or is tampered. ";

                    if (exception != null)
                    {
                        messagePrefix = message;
                        // Example: a cause with message M of type System.Exception gives the base
                        // text, then M, then " (System.Exception)".
                        messageParts = new string[] { messagePrefix, exception.Message, " (", exception.GetType().FullName, ")" };
                        message = string.Concat(messageParts);
                    }
                    // Goes to the outer catch, which logs the locals and rethrows this same
                    // exception to the caller.
                    throw new System.Exception(message);
                }

            }
            catch (Exception ex)
            {
                // Logs every local as one array; the bare throw then rethrows the exception with
                // its original stack trace.
                ExceptionLogger.LogException(ex, new object[] { expectedToken, exception, flag, numArray, publicKeyToken, j, verificationForced, executingAssemblyPath, verifyResult, caughtException, message, messagePrefix, messageParts });
                throw;
            }
        }

        /// <summary>
        /// Hosting route: creates the metahost, gets the runtime info for the running CLR version,
        /// gets the strong-name verifier from it, and asks the verifier to check the assembly file.
        /// </summary>
        private class ClrHost
        {
            /// <summary>
            /// Returns an HRESULT where zero means success; instance then holds an interface
            /// pointer whose reference the caller must release.
            /// </summary>
            [DllImport("mscoree.dll", EntryPoint = "CLRCreateInstance")]
            private static extern int CreateClrInstance(ref Guid classId, ref Guid interfaceId, ref IntPtr instance);

            public ClrHost()
            {
            }

            /// <summary>
            /// Class and interface ids passed by ref to the COM calls below; these are static
            /// fields because those signatures take ref Guid.
            /// </summary>
            private static Guid strongNameClassId = new Guid(3080391373U, (ushort)62925, (ushort)16539, (byte)181, (byte)165, (byte)161, (byte)98, (byte)68, (byte)97, (byte)11, (byte)146);
            private static Guid strongNameInterfaceId = new Guid(2681814223U, (ushort)12928, (ushort)17297, (byte)179, (byte)169, (byte)150, (byte)225, (byte)205, (byte)231, (byte)124, (byte)141);
            private static Guid metaHostClassId = new Guid(2457868429U, (ushort)3726, (ushort)18535, (byte)179, (byte)12, (byte)127, (byte)168, (byte)56, (byte)132, (byte)232, (byte)222);
            private static Guid metaHostInterfaceId = new Guid(3543325598U, (ushort)47539, (ushort)16677, (byte)130, (byte)7, (byte)161, (byte)72, (byte)132, (byte)245, (byte)50, (byte)22);
            private static Guid runtimeInfoInterfaceId = new Guid(3174683090U, (ushort)47663, (ushort)18538, (byte)137, (byte)176, (byte)180, (byte)176, (byte)203, (byte)70, (byte)104, (byte)145);

            /// <summary>
            /// Mirrors ValidateStrongName but checks the signature through VerifyViaMetaHost. It
            /// has no separate DllNotFoundException case, so every exception, including that one,
            /// ends in the failure message.
            /// </summary>
            internal static void VerifyAssemblyViaClr(string expectedToken)
            {
                bool flag = false;
                Exception exception = (Exception)null;
                byte[] numArray = null;
                byte[] publicKeyToken = null;
                int j = 0;
                string location = null;
                Exception caughtException = null;
                string msg = null;
                try
                {
                    flag = false;
                    exception = (Exception)null;
                    try
                    {
                        if (expectedToken != null && expectedToken.Length > 0)
                        {
                            numArray = Convert.FromBase64String(expectedToken);
                            if (numArray != null)
                            {
                                publicKeyToken = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
                                // Same prefix comparison as in ValidateStrongName: each decoded
                                // byte must equal the assembly's token byte at the same index.
                                for(j=0; j<numArray.Length; j++)
                                {
                                    if(numArray[j] != publicKeyToken[j]) {
                                        throw new System.Exception("Public Key mistmatch");
                                    }
                                }
                            }
                        }
                        location = Assembly.GetExecutingAssembly().Location;
                        if (location == null || location.Length == 0)
                        {
                            //Ignore failures for dynamically generated assemblies
                            flag = true;
                        }
                        else
                        {
                            // VerifyViaMetaHost returns false both when a hosting step fails and
                            // when the signature is rejected, so this message cannot tell those
                            // cases apart.
                            flag = VerifyViaMetaHost(location);
                            if (!flag)
                            {
                                throw new System.Exception("Verification via API failed.");
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        caughtException = ex;
                        exception = caughtException;
                    }
                    if (!flag)
                    {
                        msg = "Strong name validation for the assembly '" + Assembly.GetExecutingAssembly().GetName().Name + "'  failed. Assembly not strong-named or is tampered. ";
                        if (exception != null)
                        {
                            // Only the cause's message is added here, without the type name that
                            // the export route adds.
                            msg += exception.Message;
                        }
                        throw new System.Exception(msg);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex, (object)expectedToken, (object)flag, (object)exception, (object)numArray, (object)publicKeyToken, (object)j, (object)location, (object)caughtException, (object)msg);
                    throw;
                }
            }

            /// <summary>
            /// Each hosting step runs only after the previous one returned a zero HRESULT and a
            /// non-null pointer; an early stop falls through to return false.
            /// </summary>
            private static bool VerifyViaMetaHost(string assemblyPath)
            {
                IMetaHost metaHost = (IMetaHost)null;
                IClrRuntimeInfo runtimeInfo = (IClrRuntimeInfo)null;
                IStrongNameVerifier verifier = (IStrongNameVerifier)null;
                IntPtr ptr = IntPtr.Zero;
                int hr = 0;
                string version = null;
                byte wasVerified = (byte)0;
                bool result = false;
                try
                {
                    try
                    {
                        ptr = IntPtr.Zero;
                        hr = CreateClrInstance(ref metaHostClassId, ref metaHostInterfaceId, ref ptr);
                        if (hr == 0)
                        {
                            if (ptr != IntPtr.Zero)
                            {
                                // The runtime callable wrapper holds its own reference, so the
                                // reference handed back through ptr is released at once and ptr is
                                // reset before its next use.
                                metaHost = Marshal.GetObjectForIUnknown(ptr) as IMetaHost;
                                int num2 = Marshal.Release(ptr);
                                version = System.Environment.Version.ToString();
                                // Example: version 4.0.30319.42000 is cut at its last dot to
                                // 4.0.30319, then prefixed to v4.0.30319.
                                version = "v" + version.Substring(0, version.LastIndexOf('.'));
                                ptr = IntPtr.Zero;
                                hr = metaHost.GetRuntime(version, ref runtimeInfoInterfaceId, out ptr);
                                if (hr == 0 && ptr != IntPtr.Zero)
                                {
                                    runtimeInfo = Marshal.GetObjectForIUnknown(ptr) as IClrRuntimeInfo;
                                    int num4 = Marshal.Release(ptr);
                                    ptr = IntPtr.Zero;
                                    hr = runtimeInfo.GetInterface(ref strongNameClassId, ref strongNameInterfaceId, ref ptr);
                                    if (hr == 0 && ptr != IntPtr.Zero)
                                    {
                                        verifier = Marshal.GetObjectForIUnknown(ptr) as IStrongNameVerifier;
                                        int num6 = Marshal.Release(ptr);
                                        wasVerified = (byte)0;

                                        // Passes 1 to force verification; success needs a zero
                                        // HRESULT and a non-zero wasVerified, the same two
                                        // conditions the export route checks.
                                        hr = verifier.VerifyStrongNameSignature(assemblyPath, (byte)1, ref wasVerified);
                                        result = hr == 0 && (int)wasVerified != 0;
                                        // Returning inside the try still runs the finally, so the
                                        // wrappers are released on the success path too.
                                        return result;
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Releases the wrappers in reverse order of creation; each is null-checked
                        // because a failed step leaves the later ones unset.
                        if (verifier != null)
                        {
                            int num = Marshal.ReleaseComObject((object)verifier);
                            verifier = (IStrongNameVerifier)null;
                        }
                        if (runtimeInfo != null)
                        {
                            int num = Marshal.ReleaseComObject((object)runtimeInfo);
                            runtimeInfo = (IClrRuntimeInfo)null;
                        }
                        if (metaHost != null)
                        {
                            int num = Marshal.ReleaseComObject((object)metaHost);
                            metaHost = (IMetaHost)null;
                        }
                    }
                    // Reached only when a hosting step returned a non-zero HRESULT or a null
                    // pointer.
                    return false;
                }
                catch (Exception ex)
                {
                    // The finally has already run by this point, so the wrapper fields logged here
                    // are already null.
                    ExceptionLogger.LogException(ex, (object)assemblyPath, (object)metaHost, (object)runtimeInfo, (object)verifier, (object)ptr, (object)hr, (object)version, (object)wasVerified, (object)result);
                    throw;
                }
            }

            /// <summary>
            /// In a ComImport interface the order of declarations fixes each method's vtable slot.
            /// The ReservedSlot placeholders keep VerifyStrongNameSignature at its slot, so
            /// removing or reordering any of them would call a different native method.
            /// </summary>
            [ComImport()]
            [Guid("9FD93CCF-3280-4391-B3A9-96E1CDE77C8D")]
            [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
            private interface IStrongNameVerifier
            {
                [PreserveSig]
                int ReservedSlot01();

                [PreserveSig]
                int ReservedSlot02();

                [PreserveSig]
                int ReservedSlot03();

                [PreserveSig]
                int ReservedSlot04();

                [PreserveSig]
                int ReservedSlot05();

                [PreserveSig]
                int ReservedSlot06();

                [PreserveSig]
                int ReservedSlot07();

                [PreserveSig]
                int ReservedSlot08();

                [PreserveSig]
                int ReservedSlot09();

                [PreserveSig]
                int ReservedSlot10();

                [PreserveSig]
                int ReservedSlot11();

                [PreserveSig]
                int ReservedSlot12();

                [PreserveSig]
                int ReservedSlot13();

                [PreserveSig]
                int ReservedSlot14();

                [PreserveSig]
                int ReservedSlot15();

                [PreserveSig]
                int ReservedSlot16();

                [PreserveSig]
                int ReservedSlot17();

                [PreserveSig]
                int ReservedSlot18();

                [PreserveSig]
                int ReservedSlot19();

                [PreserveSig]
                int ReservedSlot20();

                /// <summary>
                /// PreserveSig returns the HRESULT instead of turning a failure into an exception,
                /// which lets the caller test for zero.
                /// </summary>
                [PreserveSig]
                int VerifyStrongNameSignature(string filePath, byte forceVerification, ref byte wasVerified);

                [PreserveSig]
                int ReservedSlot21();

                [PreserveSig]
                int ReservedSlot22();

                [PreserveSig]
                int ReservedSlot23();

                [PreserveSig]
                int ReservedSlot24();
            }

            /// <summary>
            /// Slot order matters here too: GetRuntime must stay first so it maps to the matching
            /// native method.
            /// </summary>
            [ComImport()]
            [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
            [Guid("D332DB9E-B9B3-4125-8207-A14884F53216")]
            private interface IMetaHost
            {
                [PreserveSig]
                int GetRuntime(string version, ref Guid interfaceId, out IntPtr runtime);
                [PreserveSig]
                int GetVersionFromFile(string filePath, StringBuilder buffer, ref uint bufferLength);

                [PreserveSig]
                int ReservedSlot25();

                [PreserveSig]
                int ReservedSlot26();

                [PreserveSig]
                int ReservedSlot27();

                [PreserveSig]
                int ReservedSlot28();

                [PreserveSig]
                int ReservedSlot29();
            }

            /// <summary>
            /// The six placeholders before GetInterface keep it in its native slot; the ones after
            /// it only complete the layout.
            /// </summary>
            [ComImport()]
            [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
            [Guid("BD39D1D2-BA2F-486a-89B0-B4B0CB466891")]
            private interface IClrRuntimeInfo
            {
                [PreserveSig]
                int ReservedSlot30();

                [PreserveSig]
                int ReservedSlot31();
                [PreserveSig]
                int ReservedSlot32();
                [PreserveSig]
                int ReservedSlot33();
                [PreserveSig]
                int ReservedSlot34();
                [PreserveSig]
                int ReservedSlot35();
                [PreserveSig]
                int GetInterface(ref Guid classId, ref Guid interfaceId, ref IntPtr instance);

                [PreserveSig]
                int ReservedSlot36();
                [PreserveSig]
                int ReservedSlot37();
                [PreserveSig]
                int ReservedSlot38();
                [PreserveSig]
                int ReservedSlot39();
                [PreserveSig]
                int ReservedSlot40();
            }
        }
    }
#pragma warning restore 1591
}
