/*
 * Wraps a numeric smart-card error code in an exception and turns it into readable text. The
 * constants list the known codes, and the static lookup maps each one to a fixed English sentence.
 * Both constructors store the code so a caller can read ErrCode after catching. The first
 * constructor uses the looked-up sentence as the exception message. The second keeps the caller's
 * message and, when the code falls in the known range, stores the looked-up sentence so the
 * overridden Message property can append it on a new line.
 */
using System;

namespace SeldeLor
{
    /// <summary>
    /// Derives directly from System.Exception, so any general catch block catches it; the error
    /// code travels alongside the message rather than replacing it.
    /// </summary>
    public class SCardException : System.Exception
    {
        /// <summary>
        /// Set once in either constructor and exposed only through a getter, so the code cannot
        /// change after construction.
        /// </summary>
        private long m_errCode;
        public long ErrCode { get { return m_errCode; } }

        /// <summary>
        /// Each hex literal is cast to int inside unchecked, which makes it negative, and is then
        /// widened to Int64 with the sign kept. For example 0x80100001 becomes -2146435071, not
        /// 2148532225. Codes compared against these constants must arrive in the same sign-extended
        /// form, or no case below will match.
        /// </summary>
        public const Int64 SCARD_F_INTERNAL_ERROR = unchecked((int)0x80100001);
        public const Int64 SCARD_E_CANCELLED = unchecked((int)0x80100002);
        public const Int64 SCARD_E_INVALID_HANDLE = unchecked((int)0x80100003);
        public const Int64 SCARD_E_INVALID_PARAMETER = unchecked((int)0x80100004);
        public const Int64 SCARD_E_INVALID_TARGET = unchecked((int)0x80100005);
        public const Int64 SCARD_E_NO_MEMORY = unchecked((int)0x80100006);
        public const Int64 SCARD_F_WAITED_TOO_LONG = unchecked((int)0x80100007);
        public const Int64 SCARD_E_INSUFFICIENT_BUFFER = unchecked((int)0x80100008);
        public const Int64 SCARD_E_UNKNOWN_READER = unchecked((int)0x80100009);
        public const Int64 SCARD_E_TIMEOUT = unchecked((int)0x8010000A);
        public const Int64 SCARD_E_SHARING_VIOLATION = unchecked((int)0x8010000B);
        public const Int64 SCARD_E_NO_SMARTCARD = unchecked((int)0x8010000C);
        public const Int64 SCARD_E_UNKNOWN_CARD = unchecked((int)0x8010000D);
        public const Int64 SCARD_E_CANT_DISPOSE = unchecked((int)0x8010000E);
        public const Int64 SCARD_E_PROTO_MISMATCH = unchecked((int)0x8010000F);
        public const Int64 SCARD_E_NOT_READY = unchecked((int)0x80100010);
        public const Int64 SCARD_E_INVALID_VALUE = unchecked((int)0x80100011);
        public const Int64 SCARD_E_SYSTEM_CANCELLED = unchecked((int)0x80100012);
        public const Int64 SCARD_F_COMM_ERROR = unchecked((int)0x80100013);
        public const Int64 SCARD_F_UNKNOWN_ERROR = unchecked((int)0x80100014);
        public const Int64 SCARD_E_INVALID_ATR = unchecked((int)0x80100015);
        public const Int64 SCARD_E_NOT_TRANSACTED = unchecked((int)0x80100016);
        public const Int64 SCARD_E_READER_UNAVAILABLE = unchecked((int)0x80100017);
        public const Int64 SCARD_P_SHUTDOWN = unchecked((int)0x80100018);
        public const Int64 SCARD_E_PCI_TOO_SMALL = unchecked((int)0x80100019);
        public const Int64 SCARD_E_READER_UNSUPPORTED = unchecked((int)0x8010001A);
        public const Int64 SCARD_E_DUPLICATE_READER = unchecked((int)0x8010001B);
        public const Int64 SCARD_E_CARD_UNSUPPORTED = unchecked((int)0x8010001C);
        public const Int64 SCARD_E_NO_SERVICE = unchecked((int)0x8010001D);
        public const Int64 SCARD_E_SERVICE_STOPPED = unchecked((int)0x8010001E);
        public const Int64 SCARD_E_UNEXPECTED = unchecked((int)0x8010001F);
        public const Int64 SCARD_E_ICC_INSTALLATION = unchecked((int)0x80100020);
        public const Int64 SCARD_E_ICC_CREATEORDER = unchecked((int)0x80100021);
        public const Int64 SCARD_E_UNSUPPORTED_FEATURE = unchecked((int)0x80100022);
        public const Int64 SCARD_E_DIR_NOT_FOUND = unchecked((int)0x80100023);
        public const Int64 SCARD_E_FILE_NOT_FOUND = unchecked((int)0x80100024);
        public const Int64 SCARD_E_NO_DIR = unchecked((int)0x80100025);
        public const Int64 SCARD_E_NO_FILE = unchecked((int)0x80100026);
        public const Int64 SCARD_E_NO_ACCESS = unchecked((int)0x80100027);
        public const Int64 SCARD_E_WRITE_TOO_MANY = unchecked((int)0x80100028);
        public const Int64 SCARD_E_BAD_SEEK = unchecked((int)0x80100029);
        public const Int64 SCARD_E_INVALID_CHV = unchecked((int)0x8010002A);
        public const Int64 SCARD_E_UNKNOWN_RES_MNG = unchecked((int)0x8010002B);
        public const Int64 SCARD_E_NO_SUCH_CERTIFICATE = unchecked((int)0x8010002C);
        public const Int64 SCARD_E_CERTIFICATE_UNAVAILABLE = unchecked((int)0x8010002D);
        public const Int64 SCARD_E_NO_READERS_AVAILABLE = unchecked((int)0x8010002E);
        public const Int64 SCARD_E_COMM_DATA_LOST = unchecked((int)0x8010002F);
        public const Int64 SCARD_E_NO_KEY_CONTAINER = unchecked((int)0x80100030);
        public const Int64 SCARD_E_SERVER_TOO_BUSY = unchecked((int)0x80100031);
        /// <summary>
        /// The numbering jumps from the code ending in 0x31 to the one ending in 0x65; values in
        /// that gap have no constant of their own but still lie inside the range checked by the
        /// two-argument constructor.
        /// </summary>
        public const Int64 SCARD_W_UNSUPPORTED_CARD = unchecked((int)0x80100065);
        public const Int64 SCARD_W_UNRESPONSIVE_CARD = unchecked((int)0x80100066);
        public const Int64 SCARD_W_UNPOWERED_CARD = unchecked((int)0x80100067);
        public const Int64 SCARD_W_RESET_CARD = unchecked((int)0x80100068);
        public const Int64 SCARD_W_REMOVED_CARD = unchecked((int)0x80100069);
        public const Int64 SCARD_W_SECURITY_VIOLATION = unchecked((int)0x8010006A);
        public const Int64 SCARD_W_WRONG_CHV = unchecked((int)0x8010006B);
        public const Int64 SCARD_W_CHV_BLOCKED = unchecked((int)0x8010006C);
        public const Int64 SCARD_W_EOF = unchecked((int)0x8010006D);
        public const Int64 SCARD_W_CANCELLED_BY_USER = unchecked((int)0x8010006E);
        public const Int64 SCARD_W_CARD_NOT_AUTHENTICATED = unchecked((int)0x8010006F);

        /// <summary>
        /// A pure lookup with no side effects that returns one fixed sentence per listed constant
        /// and never throws. It is static so the first constructor can call it from its
        /// base-constructor initializer.
        /// </summary>
        public static String getSCardMessageException(Int64 errorCode)
        {
            String ret;
            // Switching on a long works because the constants are compile-time Int64 values; every
            // case label must be unique, so two constants with equal values would not compile.
            switch (errorCode)
            {
                case SCARD_F_INTERNAL_ERROR:
                    ret = "An internal consistency check failed.";
                    break;
                case SCARD_E_CANCELLED:
                    ret = "The action was cancelled by an SCardCancel request.";
                    break;

                case SCARD_E_INVALID_HANDLE:
                    ret = "The supplied handle was invalid.";
                    break;

                case SCARD_E_INVALID_PARAMETER:
                    ret = "One or more of the supplied parameters could not be properly interpreted.";
                    break;

                case SCARD_E_INVALID_TARGET:
                    ret = "Registry startup information is missing or invalid.";
                    break;

                case SCARD_E_NO_MEMORY:
                    ret = "Not enough memory available to complete this command.";
                    break;

                case SCARD_F_WAITED_TOO_LONG:
                    ret = "An internal consistency timer has expired.";
                    break;

                case SCARD_E_INSUFFICIENT_BUFFER:
                    ret = "The data buffer to receive returned data is too small for the returned data.";
                    break;

                case SCARD_E_UNKNOWN_READER:
                    ret = "The specified reader name is not recognized.";
                    break;

                case SCARD_E_TIMEOUT:
                    ret = "The user-specified timeout value has expired.";
                    break;

                case SCARD_E_SHARING_VIOLATION:
                    ret = "The smart card cannot be accessed because of other connections outstanding.";
                    break;

                case SCARD_E_NO_SMARTCARD:
                    ret = "The operation requires a Smart Card, but no Smart Card is currently in the device.";
                    break;

                case SCARD_E_UNKNOWN_CARD:
                    ret = "The specified smart card name is not recognized.";
                    break;

                case SCARD_E_CANT_DISPOSE:
                    ret = "The system could not dispose of the media in the requested manner.";
                    break;

                case SCARD_E_PROTO_MISMATCH:
                    ret = "The requested protocols are incompatible with the protocol currently in use with the smart card.";
                    break;

                case SCARD_E_NOT_READY:
                    ret = "The reader or smart card is not ready to accept commands.";
                    break;

                case SCARD_E_INVALID_VALUE:
                    ret = "One or more of the supplied parameters values could not be properly interpreted.";
                    break;

                case SCARD_E_SYSTEM_CANCELLED:
                    ret = "The action was cancelled by the system, presumably to log off or shut down.";
                    break;

                case SCARD_F_COMM_ERROR:
                    ret = "An internal communications error has been detected.";
                    break;

                case SCARD_F_UNKNOWN_ERROR:
                    ret = "An internal error has been detected, but the source is unknown.";
                    break;

                case SCARD_E_INVALID_ATR:
                    ret = "An ATR obtained from the registry is not a valid ATR string.";
                    break;

                case SCARD_E_NOT_TRANSACTED:
                    ret = "An attempt was made to end a non-existent transaction.";
                    break;

                case SCARD_E_READER_UNAVAILABLE:
                    ret = "The specified reader is not currently available for use.";
                    break;

                case SCARD_P_SHUTDOWN:
                    ret = "The operation has been aborted to allow the server application to exit.";
                    break;

                case SCARD_E_PCI_TOO_SMALL:
                    ret = "The PCI Receive buffer was too small.";
                    break;

                case SCARD_E_READER_UNSUPPORTED:
                    ret = "The reader driver does not meet minimal requirements for support.";
                    break;

                case SCARD_E_DUPLICATE_READER:
                    ret = "The reader driver did not produce a unique reader name.";
                    break;

                case SCARD_E_CARD_UNSUPPORTED:
                    ret = "The smart card does not meet minimal requirements for support.";
                    break;

                case SCARD_E_NO_SERVICE:
                    ret = "The Smart card resource manager is not running.";
                    break;

                case SCARD_E_SERVICE_STOPPED:
                    ret = "The Smart card resource manager has shut down.";
                    break;

                case SCARD_E_UNEXPECTED:
                    ret = "An unexpected card error has occurred.";
                    break;

                case SCARD_E_ICC_INSTALLATION:
                    ret = "No Primary Provider can be found for the smart card.";
                    break;

                case SCARD_E_ICC_CREATEORDER:
                    ret = "The requested order of object creation is not supported.";
                    break;

                case SCARD_E_UNSUPPORTED_FEATURE:
                    ret = "This smart card does not support the requested feature.";
                    break;

                case SCARD_E_DIR_NOT_FOUND:
                    ret = "The identified directory does not exist in the smart card.";
                    break;

                case SCARD_E_FILE_NOT_FOUND:
                    ret = "The identified file does not exist in the smart card.";
                    break;

                case SCARD_E_NO_DIR:
                    ret = "The supplied path does not represent a smart card directory.";
                    break;

                case SCARD_E_NO_FILE:
                    ret = "The supplied path does not represent a smart card file.";
                    break;

                case SCARD_E_NO_ACCESS:
                    ret = "Access is denied to this file.";
                    break;

                case SCARD_E_WRITE_TOO_MANY:
                    ret = "The smartcard does not have enough memory to store the information.";
                    break;

                case SCARD_E_BAD_SEEK:
                    ret = "There was an error trying to set the smart card file object pointer.";
                    break;

                case SCARD_E_INVALID_CHV:
                    ret = "The supplied PIN is incorrect.";
                    break;

                case SCARD_E_UNKNOWN_RES_MNG:
                    ret = "An unrecognized error code was returned from a layered component.";
                    break;

                case SCARD_E_NO_SUCH_CERTIFICATE:
                    ret = "The requested certificate does not exist.";
                    break;

                case SCARD_E_CERTIFICATE_UNAVAILABLE:
                    ret = "The requested certificate could not be obtained.";
                    break;

                case SCARD_E_NO_READERS_AVAILABLE:
                    ret = "Cannot find a smart card reader.";
                    break;

                case SCARD_E_COMM_DATA_LOST:
                    ret = "A communications error with the smart card has been detected.  Retry the operation.";
                    break;

                case SCARD_E_NO_KEY_CONTAINER:
                    ret = "The requested key container does not exist on the smart card.";
                    break;

                case SCARD_E_SERVER_TOO_BUSY:
                    ret = "The Smart card resource manager is too busy to complete this operation.";
                    break;

                case SCARD_W_UNSUPPORTED_CARD:
                    ret = "The reader cannot communicate with the smart card, due to ATR configuration conflicts.";
                    break;

                case SCARD_W_UNRESPONSIVE_CARD:
                    ret = "The smart card is not responding to a reset.";
                    break;

                case SCARD_W_UNPOWERED_CARD:
                    ret = "Power has been removed from the smart card, so that further communication is not possible.";
                    break;

                case SCARD_W_RESET_CARD:
                    ret = "The smart card has been reset, so any shared state information is invalid.";
                    break;

                case SCARD_W_REMOVED_CARD:
                    ret = "The smart card has been removed, so that further communication is not possible.";
                    break;

                case SCARD_W_SECURITY_VIOLATION:
                    ret = "Access was denied because of a security violation.";
                    break;

                case SCARD_W_WRONG_CHV:
                    ret = "The card cannot be accessed because the wrong PIN was presented.";
                    break;

                case SCARD_W_CHV_BLOCKED:
                    ret = "The card cannot be accessed because the maximum number of PIN entry attempts has been reached.";
                    break;

                case SCARD_W_EOF:
                    ret = "The end of the smart card file has been reached.";
                    break;

                case SCARD_W_CANCELLED_BY_USER:
                    ret = "The action was cancelled by the user.";
                    break;

                case SCARD_W_CARD_NOT_AUTHENTICATED:
                    ret = "No PIN was presented to the smart card.";
                    break;

                // Any unlisted value takes this branch, including one in the gap between the two
                // groups or the positive, non-sign-extended form of a listed code. For example,
                // 0x80100001 passed as a positive long gives "Error code: 2148532225".
                default:
                    ret = "Error code: " + errorCode;
                    break;
            }

            // Every branch assigns ret before its break, which satisfies definite assignment and
            // guarantees exactly one sentence is returned.
            return ret;
        }

        /// <summary>
        /// Starts empty and stays empty unless the two-argument constructor fills it; Message
        /// compares it against "" to decide whether to append anything.
        /// </summary>
        private String m_errMsg = "";

        /// <summary>
        /// The message is computed before the body runs, so base.Message already holds the
        /// looked-up text and m_errMsg stays empty. Message therefore returns that sentence once,
        /// without a duplicate.
        /// </summary>
        public SCardException(Int64 errorCode)
            : base(getSCardMessageException(errorCode))
        {
            // Assigned after the base constructor has run. The lookup has to be static because
            // instance members cannot be used in a constructor initializer.
            m_errCode = errorCode;
        }

        /// <summary>
        /// Keeps the caller's text as the base message; the looked-up sentence is held separately
        /// and only joined to it when Message is read.
        /// </summary>
        public SCardException(String msg, Int64 errorCode)
            : base(msg)
        {
            m_errCode = errorCode;
            // Every constant is negative and they rise with their hex values, so this is a plain
            // numeric range from -2146435071 to -2146434961. A code inside the range but without a
            // case, such as the one ending in 0x40, still sets m_errMsg, to the default "Error
            // code: ..." text. A code outside the range leaves m_errMsg empty.
            if (errorCode >= SCARD_F_INTERNAL_ERROR && errorCode <= SCARD_W_CARD_NOT_AUTHENTICATED)
            {
                // Stored separately rather than merged into msg, because the base message was
                // already fixed by the initializer.
                m_errMsg = getSCardMessageException(errorCode);
            }
        }

        /// <summary>
        /// Readers of Message get the combined text, while base.Message inside this getter still
        /// returns the text given to the base constructor.
        /// </summary>
        public override String Message
        {
            get
            {
                // Example: new SCardException("Connect failed", SCARD_E_TIMEOUT) yields "Connect
                // failed", then CR LF, then "The user-specified timeout value has expired."
                if (m_errMsg != "")
                {
                    // The separator is always a CR LF pair, whatever the platform.
                    return base.Message + "\r\n" + m_errMsg;
                }
                else
                {
                    // Reached for the one-argument constructor and for two-argument codes outside
                    // the known range.
                    return base.Message;
                }
            }
        }


    }


}
