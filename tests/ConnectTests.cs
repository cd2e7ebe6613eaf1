/*
 * Tests connecting, BAC, reading files, disconnecting and the log file. Each test first points
 * SELDELOR_READERS at a folder through Readers.Use or Readers.Open, and the readers named are
 * looked up in that folder.
 */
using System;
using System.IO;
using Xunit;

namespace SeldeLor.Tests
{
    public class ConnectTests
    {
        [Fact]
        public void ConnectGivesTheAppletType()
        {
            Readers.Use(Readers.Sample);
            SeldeLor card = new SeldeLor();

            Assert.Equal((int)SeldeLor.APPLET_TYPES.ICAO_BAC, card.connect(Readers.PASSPORT));
            Assert.Equal((int)SeldeLor.APPLET_TYPES.IDL, card.connect(Readers.LICENCE));
            Assert.Equal(-1, card.connect("No Such Reader"));
            // A null reader name throws, and Assert.Throws requires exactly Exception, not a
            // subclass.
            Assert.Throws<Exception>(() => card.connect(null));

            Readers.Use(Readers.NewFolder("Empty Reader"));
            // A reader folder with no card files counts as no card.
            Assert.Equal(-1, card.connect("Empty Reader"));
        }

        [Fact]
        public void CardAccessMeansPaceAndIsReadBeforeBac()
        {
            string folder = Readers.CopyOf(Readers.PASSPORT);
            // Adding an EF.CardAccess file to a copy of the passport turns the reported type to
            // PACE, and that file can then be read without BAC.
            File.WriteAllBytes(Path.Combine(folder, Readers.PASSPORT, "EF.CardAccess"), new byte[] { 0x31, 0x00 });
            Readers.Use(folder);
            SeldeLor card = new SeldeLor();

            Assert.Equal((int)SeldeLor.APPLET_TYPES.ICAO_PACE, card.connect(Readers.PASSPORT));
            Assert.True(card.readEF_CardAccess());
        }

        [Fact]
        public void BacNeedsTheCardsMrzInformation()
        {
            Readers.Use(Readers.Sample);
            SeldeLor card = new SeldeLor();
            card.connect(Readers.PASSPORT);

            // Only the final check digit differs from MRZ_INFOS, yet BAC fails. Null also fails
            // rather than throwing, and a licence refuses BAC even with the right information.
            Assert.False(card.establishBAC("L898902C3674081221204158"));
            Assert.False(card.establishBAC(null));
            Assert.True(card.establishBAC(Readers.MRZ_INFOS));

            card.connect(Readers.LICENCE);
            Assert.False(card.establishBAC(Readers.MRZ_INFOS));
        }

        [Fact]
        public void ReadsBeforeBacAreRefused()
        {
            Readers.Use(Readers.Sample);
            SeldeLor card = new SeldeLor();
            card.connect(Readers.PASSPORT);

            // Without BAC every read is refused and getDG1 stays empty.
            Assert.Equal(Readers.DG_READ_ERROR, card.readDG1());
            Assert.False(card.readEF_COM());
            Assert.False(card.readEF_SOd());
            Assert.Empty(card.getDG1());
        }

        [Fact]
        public void ReadDgChecksTheHashOnceEfSodIsRead()
        {
            SeldeLor card = Readers.Open(Readers.PASSPORT);

            // Before EF.SOD is read, a good DG1 can only be reported as not verified; once it is
            // read, the same DG1 is verified. A DG1 with one '<' appended is incorrect.
            Assert.Equal(Readers.HASH_NOT_VERIFIED, card.readDG1());
            Assert.True(card.readEF_COM());
            Assert.True(card.readEF_SOd());
            Assert.Equal(Readers.HASH_VERIFIED, card.readDG1());
            // DG32 gives a read error even with BAC open.
            Assert.Equal(Readers.DG_READ_ERROR, card.readDG32());

            card = Readers.OpenChanged("DG1");
            card.readEF_SOd();
            Assert.Equal(Readers.HASH_INCORRECT, card.readDG1());
        }

        [Fact]
        public void GetDgGivesTheFilesBytes()
        {
            SeldeLor card = Readers.Open(Readers.PASSPORT);
            card.readDG1();
            card.readEF_SOd();

            Assert.Equal(File.ReadAllBytes(Path.Combine(Readers.Sample, Readers.PASSPORT, "DG1")), card.getDG1());
            Assert.Equal(File.ReadAllBytes(Path.Combine(Readers.Sample, Readers.PASSPORT, "EF.SOD")), card.getEFSOd());
        }

        [Fact]
        public void DisconnectForgetsTheSession()
        {
            SeldeLor card = Readers.Open(Readers.PASSPORT);
            card.readDG1();
            card.readEF_SOd();
            card.disconnect();

            // disconnect drops the bytes read, the BAC session and the antenna answer, so a read
            // after it is refused like one before BAC.
            Assert.Empty(card.getDG1());
            Assert.Empty(card.getEFSOd());
            Assert.Equal(Readers.DG_READ_ERROR, card.readDG1());
            Assert.Empty(card.getSelectAntenna());
        }

        [Fact]
        public void LicenceHasNoAccessControl()
        {
            SeldeLor card = Readers.Open(Readers.LICENCE);

            Assert.Equal(Readers.HASH_NOT_VERIFIED, card.readDG1());
            Assert.False(card.readEF_SOd());
        }

        [Fact]
        public void SelectAntennaGivesTheReadersAnswer()
        {
            SeldeLor card = Readers.Open(Readers.PASSPORT);

            Assert.Equal(new byte[] { 0x01, 0x90, 0x00 }, card.getSelectAntenna());
        }

        [Fact]
        public void LogHoldsACallALine()
        {
            // The log is deleted first so old lines don't remain. The expected lines show three
            // things. Logging also records calls on another SeldeLor instance, here the one
            // Readers.Open creates. Calls made while logging is disabled are left out. Each call
            // takes one line with its argument and return value.
            File.Delete("DaldaDor.log");
            SeldeLor card = new SeldeLor();
            card.logInit();
            Readers.Open(Readers.PASSPORT).readDG1();
            card.logDisable();
            card.readDG2();
            card.logEnable();
            card.readDG3();
            card.logEnd();

            Assert.Equal(new[] { "connect(Passport Reader) = 0", "establishBAC() = 1", "readDG1() = 2", "readDG3() = 2" }, File.ReadAllLines("DaldaDor.log"));
        }
    }
}
