/*
 * Tests how SCardException builds its message. From a code alone it is the table text, or "Error
 * code: " and the number when the table has no text. With a prefix, the text is appended on a new
 * line only for codes inside the table's range.
 */
using Xunit;

namespace SeldeLor.Tests
{
    public class SCardExceptionTests
    {
        [Fact]
        public void CodeOnlyMessageIsTheTableText()
        {
            Assert.Equal("The user-specified timeout value has expired.", new SCardException(SCardException.SCARD_E_TIMEOUT).Message);
            Assert.Equal("Error code: 5", new SCardException(5).Message);
        }

        [Fact]
        public void MessageAppendsTheTableTextOnlyInsideTheRange()
        {
            Assert.Equal("Read: \r\nAn internal consistency check failed.", new SCardException("Read: ", SCardException.SCARD_F_INTERNAL_ERROR).Message);
            Assert.Equal("Read: \r\nNo PIN was presented to the smart card.", new SCardException("Read: ", SCardException.SCARD_W_CARD_NOT_AUTHENTICATED).Message);
            // 0x80100040 taken unchecked as an int is -2146435008, which has no table text, so the
            // number is printed.
            Assert.Equal("Read: \r\nError code: -2146435008", new SCardException("Read: ", unchecked((int)0x80100040)).Message);
            // 0x80100001 here is a uint literal rather than the int constant used above, and with
            // it the message stays the prefix alone.
            Assert.Equal("Read: ", new SCardException("Read: ", 0x80100001).Message);
        }
    }
}
