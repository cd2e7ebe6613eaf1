/*
 * Tests the four authentication calls on the sample passport. Passive authentication reports
 * whether the data groups read so far match the hashes in EF.SOD and, given certificate files,
 * whether the signature chain holds. Active and chip authentication succeed only after DG15 and
 * DG14 are read. Terminal authentication also needs chip authentication done first and readable
 * certificate and key files.
 */
using System;
using System.IO;
using Xunit;

namespace SeldeLor.Tests
{
    public class AuthenticationTests
    {
        private static readonly string CSCA = Path.Combine(AppContext.BaseDirectory, "csca.cer");
        private static readonly string DS = Path.Combine(AppContext.BaseDirectory, "ds.cer");

        [Fact]
        public void PassiveAuthenticationChecksTheHashes()
        {
            SeldeLor card = Readers.Open(Readers.PASSPORT);
            card.readDG1();
            card.readDG2();
            // Without EF.SOD there is nothing to compare against, so the data groups read are not
            // verified yet.
            Assert.Equal(Readers.HASH_NOT_VERIFIED, card.passiveAuthentication());
            card.readEF_SOd();
            Assert.Equal(Readers.HASH_VERIFIED, card.passiveAuthentication());

            // OpenChanged appends '<' to DG11, so its hash no longer matches EF.SOD while DG1's
            // still does.
            card = Readers.OpenChanged("DG11");
            card.readEF_SOd();
            Assert.Equal(Readers.HASH_NOT_VERIFIED, card.passiveAuthentication());
            card.readDG1();
            card.readDG11();
            // One changed data group makes the whole result incorrect, and valid certificates do
            // not change that.
            Assert.Equal(Readers.HASH_INCORRECT, card.passiveAuthentication());
            Assert.Equal(Readers.HASH_INCORRECT, card.passiveAuthentication(CSCA, DS));
        }

        [Fact]
        public void PassiveAuthenticationChecksTheSignatureAndChain()
        {
            SeldeLor card = Readers.Open(Readers.PASSPORT);
            card.readDG1();
            card.readEF_SOd();

            Assert.Equal(Readers.HASH_VERIFIED, card.passiveAuthentication(CSCA, DS));
            // Passing the DS certificate as the CSCA breaks the chain and counts as incorrect,
            // while a missing certificate file leaves the result unverified.
            Assert.Equal(Readers.HASH_INCORRECT, card.passiveAuthentication(DS, DS));
            Assert.Equal(Readers.HASH_NOT_VERIFIED, card.passiveAuthentication(CSCA, "missing.cer"));
        }

        [Fact]
        public void ActiveAuthenticationNeedsDg15()
        {
            SeldeLor card = Readers.Open(Readers.PASSPORT);
            Assert.False(card.activeAuthentication());
            card.readDG15();

            Assert.True(card.activeAuthentication());
        }

        [Fact]
        public void ChipAuthenticationNeedsDg14()
        {
            SeldeLor card = Readers.Open(Readers.PASSPORT);
            Assert.False(card.chipAuthentication());
            card.readDG14();

            Assert.True(card.chipAuthentication());
        }

        [Fact]
        public void TerminalAuthenticationNeedsChipAuthenticationAndItsFiles()
        {
            SeldeLor card = Readers.Open(Readers.PASSPORT);
            Assert.False(card.terminalAuthentication(CSCA, DS, DS));
            card.readDG14();
            card.chipAuthentication();

            Assert.True(card.terminalAuthentication(CSCA, DS, DS));
            // A missing key file makes terminal authentication fail even after it has succeeded
            // once.
            Assert.False(card.terminalAuthentication(CSCA, DS, "missing.key"));
        }
    }
}
