/*
 * Tests that reader names come back sorted and that a folder with no readers throws
 * SCardException. Its message is the call name, a line break and the table text for its code.
 */
using Xunit;

namespace SeldeLor.Tests
{
    public class ListReadersTests
    {
        [Fact]
        public void ListsTheReadersSorted()
        {
            Readers.Use(Readers.NewFolder("Reader B", "Reader A", "Reader C"));

            Assert.Equal(new[] { "Reader A", "Reader B", "Reader C" }, new SeldeLor().ListReaders());
        }

        [Fact]
        public void NoReaderThrows()
        {
            Readers.Use(Readers.NewFolder());

            SCardException e = Assert.Throws<SCardException>(() => new SeldeLor().ListReaders());
            Assert.Equal("SCardListReaders error: \r\nCannot find a smart card reader.", e.Message);
            Assert.Equal(SCardException.SCARD_E_NO_READERS_AVAILABLE, e.ErrCode);
        }
    }
}
