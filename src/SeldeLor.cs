/*
 * Wraps a native document-reading library and the Windows smart card API behind one managed class.
 * A caller constructs the object, which runs the library's init, then lists PC/SC readers through
 * WinSCard, connects to one by name, and calls establishBAC, the file reads, the getters and the
 * authentication checks before disconnect ends the session. The class keeps no document data of
 * its own, so every getter asks the native library for what it currently holds. Each getter first
 * makes a call with no buffer to learn the size, then a second call that fills a buffer of that
 * size. The only managed state is the PC/SC context handle and last error code used by
 * ListReaders. Managed errors in the BAC and read wrappers are logged and turned into failure
 * values, while the other wrappers let exceptions reach the caller.
 */
namespace SeldeLor 
{
	using System;
    using System.IO;
	using System.Text;
	using System.Runtime.InteropServices;

	public class SeldeLor
	{
        /// <summary>
        /// Values follow declaration order, from 0 for ICAO_BAC to 3 for IDL_EU, so inserting a
        /// member shifts the number of every member after it.
        /// </summary>
        public enum APPLET_TYPES
        {            
            ICAO_BAC,
            ICAO_PACE,
            IDL,
            IDL_EU
        }

        /// <summary>
        /// HASH_INCORRECT and HASH_NOT_VERIFIED take 1 and 2 by counting on from HASH_VERIFIED.
        /// DG_READ_ERROR is pinned to -1 so it can't collide with them. The readDG wrappers return
        /// these as plain ints, not as the enum type.
        /// </summary>
        public enum DG_RETURN_CODES
        {
            HASH_VERIFIED = 0,
            HASH_INCORRECT,
            HASH_NOT_VERIFIED,
            DG_READ_ERROR = -1
        }

        /// <summary>
        /// The numeric value is cast to uint and passed as the PC/SC scope, so User is 0, Terminal
        /// 1 and System 2. Reordering the members would change the scope that is requested.
        /// </summary>
        private enum SCOPE
        {
            User,
            Terminal,
            System
        }
        

        /// <summary>
        /// Called once by the constructor, before any other native entry point is used through this
        /// class.
        /// </summary>
        [DllImport("DaldaDor.dll", EntryPoint = "init")]
        internal static extern void init();

        /// <summary>
        /// phContext is a raw pointer to memory the caller allocates. The new context handle is
        /// written there, and EstablishContext reads it back, rather than using a ref parameter.
        /// </summary>
        [DllImport("WinScard.dll", EntryPoint = "SCardEstablishContext")]
        internal static extern int _SCardEstablishContext(uint dwScope, System.IntPtr nNotUsed1, System.IntPtr nNotUsed2, System.IntPtr phContext);

        [DllImport("WinScard.dll", EntryPoint = "SCardReleaseContext")]
        internal static extern int _SCardReleaseContext(uint hContext);

        /// <summary>
        /// Used twice by ListReaders. With mszReaders set to zero, pcchReaders receives the
        /// required size in characters. With a buffer, the reader names are written as a sequence
        /// of null-terminated strings.
        /// </summary>
        [DllImport("WinScard.dll", EntryPoint = "SCardListReaders")]
        internal static extern int _SCardListReaders(uint hContext, System.IntPtr nNotUsed1, System.IntPtr mszReaders, ref uint pcchReaders);

        /// <summary>
        /// The int result is passed through by the connect wrapper without interpretation.
        /// </summary>
        [DllImport("DaldaDor.dll", EntryPoint = "connect")]
        internal static extern int _connect(string reader_name);

        [DllImport("DaldaDor.dll", EntryPoint = "establishBAC")]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool _establishBAC(string mrz_infos);

        [DllImport("DaldaDor.dll", EntryPoint = "disconnect")]    
        internal static extern void _disconnect();

        /// <summary>
        /// Each readDG entry returns an int that its wrapper passes through as is. Of the
        /// DG_RETURN_CODES values, only DG_READ_ERROR is ever produced on the managed side.
        /// </summary>
        [DllImport("DaldaDor.dll", EntryPoint = "readDG1")]
        internal static extern int _readDg1();

        [DllImport("DaldaDor.dll", EntryPoint = "readDG2")]
        internal static extern int _readDg2();

        [DllImport("DaldaDor.dll", EntryPoint = "readDG3")]
        internal static extern int _readDg3();

        [DllImport("DaldaDor.dll", EntryPoint = "readDG4")]
        internal static extern int _readDg4();

        [DllImport("DaldaDor.dll", EntryPoint = "readDG6")]
        internal static extern int _readDg6();

        [DllImport("DaldaDor.dll", EntryPoint = "readDG7")]
        internal static extern int _readDg7();

        [DllImport("DaldaDor.dll", EntryPoint = "readDG11")]
        internal static extern int _readDg11();

        [DllImport("DaldaDor.dll", EntryPoint = "readDG12")]
        internal static extern int _readDg12();

        [DllImport("DaldaDor.dll", EntryPoint = "readDG13")]
        internal static extern int _readDg13();

        [DllImport("DaldaDor.dll", EntryPoint = "readDG14")]
        internal static extern int _readDg14();

        [DllImport("DaldaDor.dll", EntryPoint = "readDG15")]
        internal static extern int _readDg15();

        [DllImport("DaldaDor.dll", EntryPoint = "readDG32")]
        internal static extern int _readDg32();
        
        [DllImport("DaldaDor.dll", EntryPoint = "readDG33")]
        internal static extern int _readDg33();

        [DllImport("DaldaDor.dll", EntryPoint = "readDG34")]
        internal static extern int _readDg34();

        /// <summary>
        /// These return a bool marshalled as a single byte, which is why I1 is declared. Without
        /// it, the default four-byte BOOL marshalling would be applied to the return value.
        /// </summary>
        [DllImport("DaldaDor.dll", EntryPoint = "readEF_CardAccess")]    
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool _readEF_CardAccess();

        [DllImport("DaldaDor.dll", EntryPoint = "readEF_COM")]    
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool _readEF_COM();

        [DllImport("DaldaDor.dll", EntryPoint = "readEF_SOd")]    
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool _readEF_SOd();

        /// <summary>
        /// The string getters share one protocol: a call with a null StringBuilder stores the
        /// needed length, and a second call fills a builder of that capacity. CharSet.Unicode makes
        /// the text UTF-16 in both directions.
        /// </summary>
        [DllImport("DaldaDor.dll", EntryPoint = "getName", CharSet = CharSet.Unicode)]
        internal static extern void _getName(StringBuilder name, [In, Out]ref uint length);

        [DllImport("DaldaDor.dll", EntryPoint = "getSurname", CharSet = CharSet.Unicode)]
        internal static extern void _getSurname(StringBuilder data, [In, Out]ref uint length);

        [DllImport("DaldaDor.dll", EntryPoint = "getDocumentType", CharSet = CharSet.Unicode)]
        internal static extern void _getDocumentType(StringBuilder data, [In, Out]ref uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getIssuingState", CharSet = CharSet.Unicode)]
        internal static extern void _getIssuingState(StringBuilder data, [In, Out]ref uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getDocNum", CharSet = CharSet.Unicode)]
        internal static extern void _getDocNum(StringBuilder data, [In, Out]ref uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getNationality", CharSet = CharSet.Unicode)]
        internal static extern void _getNationality(StringBuilder data, [In, Out]ref uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getBirthDate", CharSet = CharSet.Unicode)]
        internal static extern void _getBirthDate(StringBuilder data, [In, Out]ref uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getSex", CharSet = CharSet.Unicode)]
        internal static extern void _getSex(StringBuilder data, [In, Out]ref uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getValidityDate", CharSet = CharSet.Unicode)]
        internal static extern void _getValidityDate(StringBuilder data, [In, Out]ref uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getOptionalData", CharSet = CharSet.Unicode)]
        internal static extern void _getOptionalData(StringBuilder data, [In, Out]ref uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getPersonalNumber", CharSet = CharSet.Unicode)]
        internal static extern void _getPersonalNumber(StringBuilder data, [In, Out]ref uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getFullBirthDate", CharSet = CharSet.Unicode)]
        internal static extern void _getFullBirthDate(StringBuilder data, [In, Out]ref uint length);

        [DllImport("DaldaDor.dll", EntryPoint = "getBirthPlace", CharSet = CharSet.Unicode)]
        internal static extern void _getBirthPlace(StringBuilder data, [In, Out]ref uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getResidence", CharSet = CharSet.Unicode)]
        internal static extern void _getResidence(StringBuilder data, [In, Out]ref uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getPhoneNumber", CharSet = CharSet.Unicode)]
        internal static extern void _getPhoneNumber(StringBuilder data, [In, Out]ref uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getProfession", CharSet = CharSet.Unicode)]
        internal static extern void _getProfession(StringBuilder data, [In, Out]ref uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getDeliveryDate", CharSet = CharSet.Unicode)]
        internal static extern void _getDeliveryDate(StringBuilder data, [In, Out]ref uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getIssuingAuthority", CharSet = CharSet.Unicode)]
        internal static extern void _getIssuingAuthority(StringBuilder data, [In, Out]ref uint length);

        [DllImport("DaldaDor.dll", EntryPoint = "getOptionalDetails", CharSet = CharSet.Unicode)]
        internal static extern void _getOptionalDetails(StringBuilder data, [In, Out]ref uint length);

        [DllImport("DaldaDor.dll", EntryPoint = "getFamilyName", CharSet = CharSet.Unicode)]
        internal static extern void _getFamilyName(StringBuilder data, [In, Out]ref uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getMRZString", CharSet = CharSet.Unicode)]
        internal static extern void _getMRZString(StringBuilder data, [In, Out]ref uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getGivenNames", CharSet = CharSet.Unicode)]
        internal static extern void _getGivenNames(StringBuilder data, [In, Out]ref uint length);

        [DllImport("DaldaDor.dll", EntryPoint = "getIssuingDate", CharSet = CharSet.Unicode)]
        internal static extern void _getIssuingDate(StringBuilder data, [In, Out]ref uint length);

        [DllImport("DaldaDor.dll", EntryPoint = "getExpiryDate", CharSet = CharSet.Unicode)]
        internal static extern void _getExpiryDate(StringBuilder data, [In, Out]ref uint length);

        [DllImport("DaldaDor.dll", EntryPoint = "getIssuingCountry", CharSet = CharSet.Unicode)]
        internal static extern void _getIssuingCountry(StringBuilder data, [In, Out]ref uint length);

        [DllImport("DaldaDor.dll", EntryPoint = "getLicenceNumber", CharSet = CharSet.Unicode)]
        internal static extern void _getLicenceNumber(StringBuilder data, [In, Out]ref uint length);

        /// <summary>
        /// The byte getters follow the same two-call protocol as the string getters, using a null
        /// array first and then an array of the reported length.
        /// </summary>
        [DllImport("DaldaDor.dll", EntryPoint = "getPhoto")]
        internal static extern void _getPhoto([In, Out]Byte[] photo, [In, Out]ref uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getSignature")]
        internal static extern void _getSignature([In, Out]Byte[] signature, [In, Out]ref uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getCategories")]
        internal static extern void _getCategories([In, Out]Byte[] data, [In, Out]ref uint length);

        [DllImport("DaldaDor.dll", EntryPoint = "getDG1")]
        internal static extern void _getDG1([In, Out]Byte[] data, [In, Out]ref uint length);

        [DllImport("DaldaDor.dll", EntryPoint = "getDG2")]
        internal static extern void _getDG2([In, Out]Byte[] data, [In, Out]ref uint length);

        [DllImport("DaldaDor.dll", EntryPoint = "getDG3")]
        internal static extern void _getDG3([In, Out]Byte[] data, [In, Out]ref uint length);

        [DllImport("DaldaDor.dll", EntryPoint = "getDG7")]
        internal static extern void _getDG7([In, Out]Byte[] data, [In, Out]ref uint length);

        [DllImport("DaldaDor.dll", EntryPoint = "getDG11")]
        internal static extern void _getDG11([In, Out]Byte[] data, [In, Out]ref uint length);

        [DllImport("DaldaDor.dll", EntryPoint = "getDG12")]
        internal static extern void _getDG12([In, Out]Byte[] data, [In, Out]ref uint length);

        [DllImport("DaldaDor.dll", EntryPoint = "getDG13")]
        internal static extern void _getDG13([In, Out]Byte[] data, [In, Out]ref uint length);

		[DllImport("DaldaDor.dll", EntryPoint = "getDG32")]
		internal static extern void _getDG32([In, Out]Byte[] data, [In, Out]ref uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getDG33")]
        internal static extern void _getDG33([In, Out]Byte[] data, [In, Out]ref uint length);

        [DllImport("DaldaDor.dll", EntryPoint = "getDG34")]
        internal static extern void _getDG34([In, Out]Byte[] data, [In, Out]ref uint length);

        /// <summary>
        /// Both entry points share the managed name _passiveAuthentication, and overload resolution
        /// chooses between them. The call with no arguments binds to passiveAuthenticationNoChain,
        /// the call with two file names to passiveAuthentication.
        /// </summary>
        [DllImport("DaldaDor.dll", EntryPoint = "passiveAuthenticationNoChain")]    
        internal static extern int _passiveAuthentication();    

        [DllImport("DaldaDor.dll", EntryPoint = "passiveAuthentication")]    
        internal static extern int _passiveAuthentication(string cscaFileName, string dscaFileName);

        [DllImport("DaldaDor.dll", EntryPoint = "activeAuthentication")]    
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool _activeAuthentication();

        [DllImport("DaldaDor.dll", EntryPoint = "chipAuthentication")]    
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool _chipAuthentication();

        [DllImport("DaldaDor.dll", EntryPoint = "terminalAuthentication")]    
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool _terminalAuthentication(string dvFileName, string isFileName, string ispkFileName);

        [DllImport("DaldaDor.dll", EntryPoint = "getEFSOd")]
        internal static extern void _getEFSOd([In, Out]Byte[] data, [In, Out]ref uint length);

        [DllImport("DaldaDor.dll", EntryPoint = "calculateChecksum")]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool _calculateChecksum(string data);

        [DllImport("DaldaDor.dll", EntryPoint = "computeChecksum")]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern char _computeChecksum(string data);
        
        /// <summary>
        /// The country code goes in as a byte array, while the name comes back as UTF-16 text
        /// through the same null-then-buffer sizing as the other string getters.
        /// </summary>
        [DllImport("DaldaDor.dll", EntryPoint = "getCountryNameL", CharSet = CharSet.Unicode)]
        internal static extern void _getCountryName(Byte[] code, StringBuilder data, [In, Out]ref uint length);

        /// <summary>
        /// The three template list calls use the two-call protocol with pointers. First
        /// nb_templates receives a count, then the array receives that many native template
        /// pointers, which are later passed to _getHeader and _getData.
        /// </summary>
        [DllImport("DaldaDor.dll", EntryPoint = "getFingersBiometricsTemplates")]
        internal static extern void _getFingersBiometricsTemplates([In, Out]IntPtr[] templates, [In, Out]ref uint nb_templates);

        [DllImport("DaldaDor.dll", EntryPoint = "getIrisBiometricsTemplates")]
        internal static extern void _getIrisBiometricsTemplates([In, Out]IntPtr[] templates, [In, Out]ref uint nb_templates);

        [DllImport("DaldaDor.dll", EntryPoint = "getFacialTemplates")]
        internal static extern void _getFacialTemplates([In, Out]IntPtr[] templates, [In, Out]ref uint nb_templates);

        /// <summary>
        /// ThisCall passes thisPtr as the native object instance. It must be one of the pointers
        /// returned by a template list call, and header and data are each read with the usual
        /// null-then-buffer sizing.
        /// </summary>
        [DllImport("DaldaDor.dll", EntryPoint = "?getHeader@biometricTemplate@@QAEXPAEPAK@Z", CallingConvention = CallingConvention.ThisCall)]
        internal static extern void _getHeader(IntPtr thisPtr, [In, Out]Byte[] header, [In, Out]ref uint length);

        [DllImport("DaldaDor.dll", EntryPoint = "?getData@biometricTemplate@@QAEXPAEPAK@Z", CallingConvention = CallingConvention.ThisCall)]
        internal static extern void _getData(IntPtr thisPtr, [In, Out]Byte[] data, [In, Out]ref uint length);

        /// <summary>
        /// setDG1 takes only the array, while setDG2 is also given an explicit length.
        /// </summary>
        [DllImport("DaldaDor.dll", EntryPoint = "setDG1")]    
        internal static extern void _setDG1([In]Byte[] data);

        [DllImport("DaldaDor.dll", EntryPoint = "setDG2")]
        internal static extern void _setDG2([In]Byte[] data, [In]uint length);
        
        [DllImport("DaldaDor.dll", EntryPoint = "getSelectAntenna")]
        internal static extern void _getSelectAntenna([In, Out]Byte[] data, [In, Out]ref uint length);

        /// <summary>
        /// These four log entry points control logging inside the native library and are
        /// independent of the managed WriteToLog file.
        /// </summary>
        [DllImport("DaldaDor.dll", EntryPoint = "logInit")]    
        internal static extern void _logInit();

        [DllImport("DaldaDor.dll", EntryPoint = "logEnd")]    
        internal static extern void _logEnd();

        [DllImport("DaldaDor.dll", EntryPoint = "logDisable")]    
        internal static extern void _logDisable();
        
        [DllImport("DaldaDor.dll", EntryPoint = "logEnable")]
        internal static extern void _logEnable();


        /// <summary>
        /// Holds the PC/SC context from the last EstablishContext call. Zero means none has been
        /// established yet, which ListReaders tests before releasing the old one.
        /// </summary>
        private uint			m_hContext;
        /// <summary>
        /// Holds the result code of the most recent PC/SC call. The same value is also carried in
        /// the SCardException thrown when that code is non-zero.
        /// </summary>
        private int				m_nLastError;

        #region Public functions

        public SeldeLor()
        {
            try
            {
                // A native initialization failure is logged and rethrown, so no object is
                // constructed on a library that is not initialized.
                init();
            }
            catch (SEHException ex)
            {
                WriteToLog("Error initializing DaldaDor.net: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// A non-null name is handed to the native connect and its code is returned unchanged. A
        /// null name raises an exception instead, and the catch block rethrows anything raised here
        /// to the caller.
        /// </summary>
        public int connect(String reader_name)
        {
            try
            {
                if (reader_name != null)
                {
                    return _connect(reader_name);
                }
                else
                {
                    throw new System.Exception("Can't connect to the reader: Please connect an GARSAVO reader");
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private void WriteToLog(string msg)
        {
            // The log goes to a GARSAVO folder under the user's Documents directory, which is
            // created if it is missing. Each message is appended to the file with a local
            // timestamp.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GARSAVO"); 
            
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            // The writer is opened in append mode so earlier entries are kept, and it is flushed
            // and closed after each message, so the file is not held open between calls.
            StreamWriter sw = new StreamWriter(folder + "\\SeldeLorLog.txt", true);
            // DateTime.Now.ToString() uses the current culture, so the timestamp format follows
            // the machine's regional settings.
            sw.WriteLine(DateTime.Now.ToString() + "\t" + msg);
            sw.Flush();
            sw.Close();

        }

        /// <summary>
        /// A managed exception from the native call, such as a failure to load or bind the library,
        /// is logged and reported as false. A false result therefore looks the same as a failed
        /// BAC, and only the log tells the two apart.
        /// </summary>
        public bool establishBAC(string mrz_infos)
        {
            try
            {
                return _establishBAC(mrz_infos);
            }
            catch(Exception e)
            {
                WriteToLog("Error establishing BAC: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Unlike the read wrappers, this has no handler, so any exception from the native
        /// disconnect reaches the caller.
        /// </summary>
        public void disconnect()
        {
            _disconnect();
        }
        
        /// <summary>
        /// Allocates unmanaged space for the handle, lets SCardEstablishContext write into it, then
        /// copies the value into m_hContext. A non-zero result throws before m_hContext is touched,
        /// so it keeps its previous value.
        /// </summary>
        private void EstablishContext(SCOPE dwScope)
        {
            IntPtr	pCtx = IntPtr.Zero;

            try
            {
                // Marshal.SizeOf of the uint field gives 4, so the buffer holds exactly one 32-bit
                // handle.
                pCtx = Marshal.AllocHGlobal(Marshal.SizeOf(m_hContext));
                m_nLastError = _SCardEstablishContext((uint)dwScope, IntPtr.Zero, IntPtr.Zero, pCtx);

                if (m_nLastError != 0)
                {
                    throw new SCardException("SCardEstablishContext error: " + m_nLastError, m_nLastError);
                }

                // The Int32 read back is reinterpreted as uint, so a value with the top bit set
                // becomes a large unsigned handle rather than a negative number.
                m_hContext = (uint)Marshal.ReadInt32(pCtx);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs on both success and failure, so the buffer is released even when
                // SCardException is thrown.
                Marshal.FreeHGlobal(pCtx);
            }
        }

        /// <summary>
        /// Each call rebuilds the PC/SC context in System scope, asks for the size of the reader
        /// list, allocates, fetches the list, then splits and sorts it. Any non-zero PC/SC result
        /// throws SCardException carrying that code.
        /// </summary>
        public String[] ListReaders()
        {
            String[] readers = null;
            uint nbReaders = 0;
            IntPtr mszReaders = IntPtr.Zero;

            // A new context is established on every ListReaders call, and the result overwrites
            // m_hContext, so the previous call's context is released first.
            if (m_hContext != 0)
            {
                _SCardReleaseContext(m_hContext);
            }
            EstablishContext(SCOPE.System);

            // This first call passes no buffer, so it only stores the required length in
            // characters into nbReaders.
            m_nLastError = _SCardListReaders(m_hContext, IntPtr.Zero, mszReaders, ref nbReaders);

            if (m_nLastError != 0)
            {
                throw new SCardException("SCardListReaders error: ", m_nLastError);
            }

            try
            {
                // The buffer is allocated at two bytes per reported character.
                mszReaders = Marshal.AllocHGlobal((int)nbReaders * 2);
                m_nLastError = _SCardListReaders(m_hContext, IntPtr.Zero, mszReaders, ref nbReaders);

                if (m_nLastError == 0)
                {
                    // Get whole string by specifying the pointer and length of string.
                    string readersString = Marshal.PtrToStringAnsi(mszReaders, ((int)nbReaders - 2));

                    //Split buffer to substrings
                    char[] delimiter = new char[] { System.Convert.ToChar(0) };
                    // The read length above drops the last two characters. For a list reported as
                    // A, NUL, B, NUL, NUL with length 5, three characters A, NUL, B are read, and
                    // splitting on NUL gives two names, A and B, with no empty trailing entry.
                    readers = readersString.Split(delimiter);

                    // Sort Readers
                    Array.Sort(readers);
                }                
                else
                {
                    throw new SCardException("SCardListReaders error: ", m_nLastError);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Frees the reader buffer on every path, including the throw in the else branch.
                Marshal.FreeHGlobal(mszReaders);
            }

            return readers;
        }

        /// <summary>
        /// Each readDG wrapper forwards to its native read. Only a managed exception, such as an
        /// SEHException raised by a native fault, is caught and logged, so a native failure code
        /// passes through unchanged.
        /// </summary>
        public int readDG1()
        {
            try
            {
                return _readDg1();
            }
            catch (Exception e)
            {
                WriteToLog("Error reading DG1: " + e.Message);
                // A managed exception during the read is mapped to DG_READ_ERROR, and the native
                // return code is passed through otherwise. Every readDG method below does the same.
                return (int)DG_RETURN_CODES.DG_READ_ERROR;
            }
        }

        public int readDG2()
        {
            try
            {
                return _readDg2();
            }
            catch (Exception e)
            {
                WriteToLog("Error reading DG2: " + e.Message);
                return (int)DG_RETURN_CODES.DG_READ_ERROR;
            }
        }

        public int readDG3()
        {
            try
            {
                return _readDg3();
            }
            catch (Exception e)
            {
                WriteToLog("Error reading DG3: " + e.Message);
                return (int)DG_RETURN_CODES.DG_READ_ERROR;
            }
        }

        public int readDG4()
        {
            try
            {
                return _readDg4();
            }
            catch (Exception e)
            {
                WriteToLog("Error reading DG4: " + e.Message);
                return (int)DG_RETURN_CODES.DG_READ_ERROR;
            }
        }

        public int readDG6()
        {
            try
            {
                return _readDg6();
            }
            catch (Exception e)
            {
                WriteToLog("Error reading DG6: " + e.Message);
                return (int)DG_RETURN_CODES.DG_READ_ERROR;
            }
        }

        public int readDG7()
        {
            try
            {
                return _readDg7();
            }
            catch (Exception e)
            {
                WriteToLog("Error reading DG7: " + e.Message);
                return (int)DG_RETURN_CODES.DG_READ_ERROR;
            }
        }

        public int readDG11()
        {
            try
            {
                return _readDg11();
            }
            catch (Exception e)
            {
                WriteToLog("Error reading DG11: " + e.Message);
                return (int)DG_RETURN_CODES.DG_READ_ERROR;
            }
        }

        public int readDG12()
        {
            try
            {
                return _readDg12();
            }
            catch (Exception e)
            {
                WriteToLog("Error reading DG12: " + e.Message);
                return (int)DG_RETURN_CODES.DG_READ_ERROR;
            }
        }

        public int readDG13()
        {
            try
            {
                return _readDg13();
            }
            catch (Exception e)
            {
                WriteToLog("Error reading DG13: " + e.Message);
                return (int)DG_RETURN_CODES.DG_READ_ERROR;
            }
        }

        public int readDG14()
        {
            try
            {
                return _readDg14();
            }
            catch (Exception e)
            {
                WriteToLog("Error reading DG14: " + e.Message);
                return (int)DG_RETURN_CODES.DG_READ_ERROR;
            }
        }

        public int readDG15()
        {
            try
            {
                return _readDg15();
            }
            catch (Exception e)
            {
                WriteToLog("Error reading DG15: " + e.Message);
                return (int)DG_RETURN_CODES.DG_READ_ERROR;
            }
        }

        public int readDG32()
        {
            try
            {
                return _readDg32();
            }
            catch (Exception e)
            {
                WriteToLog("Error reading DG32: " + e.Message);
                return (int)DG_RETURN_CODES.DG_READ_ERROR;
            }
        }

        public int readDG33()
        {
            try
            {
                return _readDg33();
            }
            catch (Exception e)
            {
                WriteToLog("Error reading DG33: " + e.Message);
                return (int)DG_RETURN_CODES.DG_READ_ERROR;
            }
        }

        public int readDG34()
        {
            try
            {
                return _readDg34();
            }
            catch (Exception e)
            {
                WriteToLog("Error reading DG34: " + e.Message);
                return (int)DG_RETURN_CODES.DG_READ_ERROR;
            }
        }

        /// <summary>
        /// The three EF reads work like the readDG wrappers but return bool. A caught exception is
        /// logged and reported as false, the same value a failed native read gives.
        /// </summary>
        public bool readEF_CardAccess()
        {
            try
            {
                return _readEF_CardAccess();
            }
            catch (Exception e)
            {
                WriteToLog("Error reading EF.CardAccess: " + e.Message);
                return false;
            }
        }

        public bool readEF_COM()
        {
            try
            {
                return _readEF_COM();
            }
            catch (Exception e)
            {
                WriteToLog("Error reading EF.COM: " + e.Message);
                return false;
            }
        }
        
        public bool readEF_SOd()
        {
            try
            {
                return _readEF_SOd();
            }
            catch (Exception e)
            {
                WriteToLog("Error reading EF.SOD: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// The StringBuilder capacity comes from the first call's length, and ToString returns the
        /// text the second call wrote. A reported length of zero gives an empty string.
        /// </summary>
        public string getName()
        {
            UInt32 length = 0;
            // Passing null asks only for the length. The native side fills length and writes no
            // text on this call.
            _getName(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getName(s, ref length);
            return s.ToString();
        }

        public string getSurname()
        {
            UInt32 length = 0;
            _getSurname(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getSurname(s, ref length);
            return s.ToString();
        }

        public string getDocumentType()
        {
            UInt32 length = 0;
            _getDocumentType(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getDocumentType(s, ref length);
            return s.ToString();
        }

        public string getIssuingState()
        {
            UInt32 length = 0;
            _getIssuingState(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getIssuingState(s, ref length);
            return s.ToString();
        }

        public string getDocNum()
        {
            UInt32 length = 0;
            _getDocNum(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getDocNum(s, ref length);
            return s.ToString();
        }

        public string getNationality()
        {
            UInt32 length = 0;
            _getNationality(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getNationality(s, ref length);
            return s.ToString();
        }

        public string getBirthDate()
        {
            UInt32 length = 0;
            _getBirthDate(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getBirthDate(s, ref length);
            return s.ToString();
        }

        public string getSex()
        {
            UInt32 length = 0;
            _getSex(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getSex(s, ref length);
            return s.ToString();
        }

        public string getValidityDate()
        {
            UInt32 length = 0;
            _getValidityDate(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getValidityDate(s, ref length);
            return s.ToString();
        }

        public string getPersonalNumber()
        {
            UInt32 length = 0;
            _getPersonalNumber(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getPersonalNumber(s, ref length);
            return s.ToString();
        }

        public string getOptionalData()
        {
            UInt32 length = 0;
            _getOptionalData(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getOptionalData(s, ref length);
            return s.ToString();
        }

        public string getFullBirthDate()
        {
            UInt32 length = 0;
            _getFullBirthDate(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getFullBirthDate(s, ref length);
            return s.ToString();
        }

        public string getBirthPlace()
        {
            UInt32 length = 0;
            _getBirthPlace(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getBirthPlace(s, ref length);
            return s.ToString();
        }

        public string getResidence()
        {
            UInt32 length = 0;
            _getResidence(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getResidence(s, ref length);
            return s.ToString();
        }

        public string getPhoneNumber()
        {
            UInt32 length = 0;
            _getPhoneNumber(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getPhoneNumber(s, ref length);
            return s.ToString();
        }

        public string getProfession()
        {
            UInt32 length = 0;
            _getProfession(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getProfession(s, ref length);
            return s.ToString();
        }

        public string getDeliveryDate()
        {
            UInt32 length = 0;
            _getDeliveryDate(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getDeliveryDate(s, ref length);
            return s.ToString();
        }

        public string getIssuingAuthority()
        {
            UInt32 length = 0;
            _getIssuingAuthority(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getIssuingAuthority(s, ref length);
            return s.ToString();
        }

        public string getOptionalDetails()
        {
            UInt32 length = 0;
            _getOptionalDetails(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getOptionalDetails(s, ref length);
            return s.ToString();
        }

        public string getFamilyName()
        {
            UInt32 length = 0;
            _getFamilyName(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getFamilyName(s, ref length);
            return s.ToString();
        }

        /// <summary>
        /// Uses the same two-call sizing as getName. The text is whatever the native side reports
        /// for the MRZ, with no parsing or check digits applied here.
        /// </summary>
        public string getMRZString()
        {
            UInt32 length = 0;
            _getMRZString(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getMRZString(s, ref length);
            return s.ToString();
        }

        public string getGivenNames()
        {
            UInt32 length = 0;
            _getGivenNames(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getGivenNames(s, ref length);
            return s.ToString();
        }
        
        public string getIssuingDate()
        {
            UInt32 length = 0;
            _getIssuingDate(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getIssuingDate(s, ref length);
            return s.ToString();
        }
        
        public string getExpiryDate()
        {
            UInt32 length = 0;
            _getExpiryDate(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getExpiryDate(s, ref length);
            return s.ToString();
        }
        
        public string getIssuingCountry()
        {
            UInt32 length = 0;
            _getIssuingCountry(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getIssuingCountry(s, ref length);
            return s.ToString();
        }

        /// <summary>
        /// Like every string getter, this returns what the native library currently holds, so a
        /// result is only meaningful after the matching data has been read.
        /// </summary>
        public string getLicenceNumber()
        {
            UInt32 length = 0;
            _getLicenceNumber(null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getLicenceNumber(s, ref length);
            return s.ToString();
        }

        /// <summary>
        /// The array is sized by the first call. The second call may update length, but the array
        /// is not trimmed, so the returned size is always the size from the first call.
        /// </summary>
        public Byte[] getPhoto()
        {
            UInt32 length = 0;
            _getPhoto(null, ref length);
            Byte[] data = new Byte[length];
            _getPhoto(data, ref length);
            return data;
        }

        public Byte[] getSignature()
        {
            UInt32 length = 0;
            _getSignature(null, ref length);
            Byte[] data = new Byte[length];
            _getSignature(data, ref length);
            return data;
        }

        /// <summary>
        /// Used as the predicate for Array.FindAll in getCategories, to count the 0x3B separator
        /// bytes.
        /// </summary>
        private static bool byteEqualTo0x3B(Byte b)
        {
            return b.Equals((Byte)0x3B);
        }

        /// <summary>
        /// Parses the native category buffer, in which each category has six fields, each ending in
        /// a 0x3B byte. The category name and the sign are decoded as text. The two validity
        /// fields, the code and the value are turned into uppercase hex strings, and the validity
        /// fields become slash-separated when long enough.
        /// </summary>
        public VehiculeCategorie[] getCategories()
        {
            UInt32 length = 0;
            _getCategories(null, ref length);
            Byte[] data = new Byte[length];
            _getCategories(data, ref length);
            
            // Six separators make one category, and integer division drops any remainder. For
            // example, 13 separators give 2 categories, and the last byte run is not parsed.
            int nbCat = Array.FindAll(data, byteEqualTo0x3B).Length / 6;
            // k is a running offset that is never reset between categories. Bytes are read at i +
            // k, so advancing i also moves the read position.
            int k = 0;
            VehiculeCategorie[] cat = new VehiculeCategorie[nbCat];
            
            for (int i = 0; i < nbCat; i++)
            {
                cat[i] = new VehiculeCategorie();
                string categorie = "";
                string validFrom = "";
                string validTo = "";
                string code = "";
                string sign = "";
                string value = "";

                // Each byte is decoded on its own with UTF-8 and appended, so the name is built
                // one byte at a time until the next separator or the end of the buffer.
                for (; i + k < data.Length && data[i + k] != 0x3B; k++)
                {
                    Byte[] b = { data[i + k] };
                    categorie += System.Text.Encoding.UTF8.GetString(b);
                }
                cat[i].Categorie = categorie;
                // Steps over the separator that ended the previous field, so the next loop starts
                // on the first byte of the next field.
                k++;
                for (; i + k < data.Length && data[i + k] != 0x3B; k++)
                {                    
                    // Each byte becomes two uppercase hex digits, so four bytes give an
                    // eight-character string.
                    validFrom += String.Format("{0:X2}", data[i + k]);
                }
                // Eight or more hex digits are split 4/2/2: bytes 0x12 0x34 0x56 0x78 give
                // "12345678", which becomes "1234/56/78". Shorter strings are stored as they are,
                // and only the first eight digits are used.
                cat[i].ValidFrom = (validFrom.Length > 7) ? validFrom.Substring(0, 4) + "/" + validFrom.Substring(4, 2) + "/" + validFrom.Substring(6, 2) : validFrom;                
                k++;

                for (; i + k < data.Length && data[i + k] != 0x3B; k++)
                {
                    validTo += String.Format("{0:X2}", data[i + k]);
                }
                cat[i].ValidTo = (validTo.Length > 7) ? validTo.Substring(0, 4) + "/" + validTo.Substring(4, 2) + "/" + validTo.Substring(6, 2) : validTo;                
                k++;

                for (; i + k < data.Length && data[i + k] != 0x3B; k++)
                {
                    code += String.Format("{0:X2}", data[i + k]);
                }
                // The code is kept as the raw hex string, with no slashes added.
                cat[i].Code = code;
                k++;

                for (; i + k < data.Length && data[i + k] != 0x3B; k++)
                {
                    Byte[] b = { data[i + k] };
                    // The sign is decoded byte by byte, like the category name.
                    sign += System.Text.Encoding.UTF8.GetString(b);
                }
                cat[i].Sign = sign;
                k++;

                for (; i + k < data.Length && data[i + k] != 0x3B; k++)
                {
                    value += String.Format("{0:X2}", data[i + k]);
                }
                // No k++ follows the value field. The loop's next i++ moves i + k past that
                // field's separator instead: if category 0 leaves the separator at offset 20,
                // category 1 starts reading at offset 21.
                cat[i].Value = value;
            }
            return cat;
        }


        /// <summary>
        /// Returns the group's raw bytes as the native library holds them, sized by the first call,
        /// with no parsing here.
        /// </summary>
        public Byte[] getDG1()
        {
            UInt32 length = 0;
            _getDG1(null, ref length);
            Byte[] data = new Byte[length];
            _getDG1(data, ref length);
            return data;
        }

        public Byte[] getDG2()
        {
            UInt32 length = 0;
            _getDG2(null, ref length);
            Byte[] data = new Byte[length];
            _getDG2(data, ref length);
            return data;
        }

        public Byte[] getDG3()
        {
            UInt32 length = 0;
            _getDG3(null, ref length);
            Byte[] data = new Byte[length];
            _getDG3(data, ref length);
            return data;
        }

        public Byte[] getDG7()
        {
            UInt32 length = 0;
            _getDG7(null, ref length);
            Byte[] data = new Byte[length];
            _getDG7(data, ref length);
            // The getDG wrappers differ only in which data group they fetch, and none of them
            // checks whether the group was read first.
            return data;
        }

        public Byte[] getDG11()
        {
            UInt32 length = 0;
            _getDG11(null, ref length);
            Byte[] data = new Byte[length];
            _getDG11(data, ref length);
            return data;
        }

        public Byte[] getDG12()
        {
            UInt32 length = 0;
            _getDG12(null, ref length);
            Byte[] data = new Byte[length];
            _getDG12(data, ref length);
            return data;
        }

        public Byte[] getDG13()
        {
            UInt32 length = 0;
            _getDG13(null, ref length);
            Byte[] data = new Byte[length];
            _getDG13(data, ref length);
            return data;
        }

        public Byte[] getDG32()
        {
            UInt32 length = 0;
            _getDG32(null, ref length);
            Byte[] data = new Byte[length];
            _getDG32(data, ref length);
            return data;
        }

        public Byte[] getDG33()
        {
            UInt32 length = 0;
            _getDG33(null, ref length);
            Byte[] data = new Byte[length];
            _getDG33(data, ref length);
            return data;
        }
        
        public Byte[] getDG34()
        {
            UInt32 length = 0;
            _getDG34(null, ref length);
            Byte[] data = new Byte[length];
            _getDG34(data, ref length);
            return data;
        }

        /// <summary>
        /// Only the array is passed, with no length, so its size is not communicated to the native
        /// call by this wrapper.
        /// </summary>
        public void setDG1(Byte[] DG1)
        {
            _setDG1(DG1);
        }

        /// <summary>
        /// The length comes from the array itself. A null DG2 throws NullReferenceException at
        /// DG2.Length, before any native call is made.
        /// </summary>
        public void setDG2(Byte[] DG2)
        {
            _setDG2(DG2, (uint)DG2.Length);
        }        

        /// <summary>
        /// There is no handler here, so a native fault reaches the caller instead of being logged
        /// as in the read wrappers. The int result is returned without interpretation.
        /// </summary>
        public int passiveAuthentication()
        {
            return _passiveAuthentication();    
        }

        /// <summary>
        /// The file names are passed as plain strings with the default DllImport marshalling, which
        /// for C# is ANSI, because no CharSet is set.
        /// </summary>
        public int passiveAuthentication(string cscaFileName, string dscaFileName)
        {
            return _passiveAuthentication(cscaFileName, dscaFileName);
        }

        /// <summary>
        /// Returns the native one-byte result as bool. Exceptions are not caught.
        /// </summary>
        public bool activeAuthentication()
        {
            return _activeAuthentication();    
        }

        /// <summary>
        /// Like activeAuthentication, this forwards directly to the native call and lets exceptions
        /// through.
        /// </summary>
        public bool chipAuthentication()
        {
            return _chipAuthentication();    
        }

        /// <summary>
        /// The three file names are forwarded unchanged, with the same default string marshalling
        /// as the passive authentication overload.
        /// </summary>
        public bool terminalAuthentication(string dvFileName, string isFileName, string ispkFileName)
        {
            return _terminalAuthentication(dvFileName, isFileName, ispkFileName);
        }

        /// <summary>
        /// Same two-call sizing as the data group getters, applied to the EF.SOd bytes.
        /// </summary>
        public Byte[] getEFSOd()
        {
            UInt32 length = 0;
            _getEFSOd(null, ref length);
            Byte[] data = new Byte[length];
            _getEFSOd(data, ref length);
            return data;
        }

        /// <summary>
        /// Fetches the template count, then the pointers, then each template's header and data, and
        /// wraps each pair in a BiometricTemplate. For two templates, this makes two list calls
        /// followed by eight header and data calls.
        /// </summary>
        public BiometricTemplate[] getFingersBiometricsTemplates()
        {
            BiometricTemplate[] btList;
            UInt32 length = 0;
            _getFingersBiometricsTemplates(null, ref length);
            IntPtr[] templates = new IntPtr[length];
            btList = new BiometricTemplate[length];
            _getFingersBiometricsTemplates(templates, ref length);
            // The count is copied because length is reused below as the size in/out
            // parameter for every header and data call. Reading length as the loop bound would
            // change it mid-loop.
            int count = (int)length;
            for (int i = 0; i < count; i++)
            {
                // The template pointer is passed as the native instance, and the header is sized
                // by this null-buffer call before being filled by the next one.
                _getHeader(templates[i], null, ref length);
                Byte[] header = new Byte[length];
                _getHeader(templates[i], header, ref length);
                _getData(templates[i], null, ref length);
                Byte[] data = new Byte[length];
                _getData(templates[i], data, ref length);
                // Each BiometricTemplate is built from the managed header and data arrays filled
                // by the calls above.
                btList[i] = new BiometricTemplate(header, data);
            }
            return btList;
        }

        /// <summary>
        /// Identical to the finger version apart from the native list call, so a change to one loop
        /// should be mirrored in all three.
        /// </summary>
        public BiometricTemplate[] getIrisBiometricsTemplates()
        {
            BiometricTemplate[] btList;
            UInt32 length = 0;
            _getIrisBiometricsTemplates(null, ref length);
            IntPtr[] templates = new IntPtr[length];
            btList = new BiometricTemplate[length];
            _getIrisBiometricsTemplates(templates, ref length);
            int count = (int)length;
            for (int i = 0; i < count; i++)
            {
                // Same two-step sizing as the finger templates. count is kept apart because length
                // is overwritten on every call.
                _getHeader(templates[i], null, ref length);
                Byte[] header = new Byte[length];
                _getHeader(templates[i], header, ref length);
                _getData(templates[i], null, ref length);
                Byte[] data = new Byte[length];
                _getData(templates[i], data, ref length);
                btList[i] = new BiometricTemplate(header, data);
            }
            return btList;
        }

        /// <summary>
        /// Declares length as uint rather than UInt32, which is the same type, and otherwise
        /// follows the same steps as the other two template readers.
        /// </summary>
        public BiometricTemplate[] getFacialTemplates()
        {
            BiometricTemplate[] btList;
            uint length = 0;
            _getFacialTemplates(null, ref length);
            IntPtr[] templates = new IntPtr[length];
            btList = new BiometricTemplate[length];
            _getFacialTemplates(templates, ref length);
            int count = (int)length;
            for (int i = 0; i < count; i++)
            {
                // Same two-step sizing as the finger templates. count is kept apart because length
                // is overwritten on every call.
                _getHeader(templates[i], null, ref length);
                Byte[] header = new Byte[length];
                _getHeader(templates[i], header, ref length);
                _getData(templates[i], null, ref length);
                Byte[] data = new Byte[length];
                _getData(templates[i], data, ref length);
                btList[i] = new BiometricTemplate(header, data);
            }
            return btList;
        }

        /// <summary>
        /// Being static, this can be called without constructing SeldeLor, and so before the
        /// constructor has run init.
        /// </summary>
        public static bool calculateChecksum(string data)
        {
            return _calculateChecksum(data);
        }

        /// <summary>
        /// Also static. The native return is declared as a single-byte value and is returned here
        /// as a char.
        /// </summary>
        public static char computeChecksum(string data)
        {
            return _computeChecksum(data);
        }

        /// <summary>
        /// Converts the code to ASCII bytes, then uses the two-call sizing to fetch the country
        /// name as UTF-16 text.
        /// </summary>
        public string getCountryName(String code)
        {
            UInt32 length = 0;
            // Each character becomes one byte, so a three-letter code gives three bytes.
            // Characters outside ASCII become '?' through the ASCII encoder's replacement
            // fallback.
            byte[] tmpCode = System.Text.Encoding.Convert(System.Text.Encoding.Unicode, System.Text.Encoding.ASCII, System.Text.Encoding.Unicode.GetBytes(code));
            _getCountryName(tmpCode, null, ref length);
            StringBuilder s = new StringBuilder((int)length);
            _getCountryName(tmpCode, s, ref length);
            return s.ToString();
        }

        /// <summary>
        /// Same two-call sizing as the other byte getters, with the bytes returned without
        /// interpretation.
        /// </summary>
        public Byte[] getSelectAntenna()
        {
            UInt32 length = 0;            
            _getSelectAntenna(null, ref length);
            Byte[] data = new Byte[length];
            _getSelectAntenna(data, ref length);
            return data;
        }

        /// <summary>
        /// The four log wrappers only forward to the native library, with no error handling.
        /// </summary>
        public void logDisable()
        {
            _logDisable();
        }
        public void logEnable()
        {
            _logEnable();
        }
        public void logInit()
        {
            _logInit();
        }
        public void logEnd()
        {
            _logEnd();
        }

        #endregion
    }
}
