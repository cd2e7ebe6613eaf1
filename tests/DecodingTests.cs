/*
 * Tests how SeldeLor turns data groups into fields: the passport MRZ of DG1, the details of DG11
 * to DG13, licence fields and vehicle categories, images, biometric templates and MRZ check
 * digits. Most tests read from the sample readers after Readers.Open, while one feeds bytes to
 * setDG1 and setDG2 without a card. Element picks one value byte out of a biometric header.
 */
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace SeldeLor.Tests
{
    public class DecodingTests
    {
        [Fact]
        public void PassportMrzFields()
        {
            SeldeLor card = Readers.Open(Readers.PASSPORT);
            card.readDG1();

            // getMRZString joins both 44-character MRZ lines with no separator, and the getters
            // below cut their fields out of it.
            Assert.Equal("P<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<<<<<<<<<L898902C36UTO7408122F1204159ZE184226B<<<<<10", card.getMRZString());
            Assert.Equal("P", card.getDocumentType());
            Assert.Equal("UTO", card.getIssuingState());
            Assert.Equal("ERIKSSON", card.getSurname());
            // A '<' between names becomes a space and trailing fillers are dropped.
            Assert.Equal("ANNA MARIA", card.getName());
            Assert.Equal("L898902C3", card.getDocNum());
            Assert.Equal("UTO", card.getNationality());
            Assert.Equal("740812", card.getBirthDate());
            Assert.Equal("F", card.getSex());
            Assert.Equal("120415", card.getValidityDate());
            Assert.Equal("ZE184226B", card.getOptionalData());
            // getFamilyName belongs to the licence and is empty on a passport.
            Assert.Equal("", card.getFamilyName());
        }

        [Fact]
        public void PassportAdditionalDetails()
        {
            SeldeLor card = Readers.Open(Readers.PASSPORT);
            card.readDG11();
            card.readDG12();
            card.readDG13();

            Assert.Equal("UT123456789", card.getPersonalNumber());
            Assert.Equal("19740812", card.getFullBirthDate());
            // DG11 to DG13 fields keep their '<' separators as stored, unlike the MRZ names.
            Assert.Equal("ZENITH<UTOPIA", card.getBirthPlace());
            Assert.Equal("1 MAIN STREET<ZENITH<UTOPIA", card.getResidence());
            Assert.Equal("+99 123 4567", card.getPhoneNumber());
            Assert.Equal("Ingénieure", card.getProfession());
            Assert.Equal("UTOPIA PASSPORT OFFICE", card.getIssuingAuthority());
            Assert.Equal("20020415", card.getDeliveryDate());
            Assert.Equal("SPECIMEN - NOT A VALID DOCUMENT", card.getOptionalDetails());
        }

        [Fact]
        public void LicenceFields()
        {
            SeldeLor card = Readers.Open(Readers.LICENCE);
            card.readDG1();

            Assert.Equal("UTO", card.getIssuingCountry());
            Assert.Equal("SPECIMEN", card.getFamilyName());
            Assert.Equal("ANNA MARIA", card.getGivenNames());
            Assert.Equal("19740812", card.getFullBirthDate());
            Assert.Equal("ZENITH", card.getBirthPlace());
            Assert.Equal("20150601", card.getIssuingDate());
            Assert.Equal("20350531", card.getExpiryDate());
            Assert.Equal("UTOPIA TRANSPORT OFFICE", card.getIssuingAuthority());
            Assert.Equal("UTO-DL-0123456", card.getLicenceNumber());
        }

        [Fact]
        public void LicenceCategories()
        {
            SeldeLor card = Readers.Open(Readers.LICENCE);
            card.readDG1();
            VehiculeCategorie[] categories = card.getCategories();

            Assert.Equal(2, categories.Length);
            // Category B has no restriction, so its code, sign and value are empty strings. Its
            // dates are given with slashes, unlike the compact dates of getIssuingDate.
            Assert.Equal(new[] { "B", "2015/06/01", "2035/05/31", "", "", "" }, Fields(categories[0]));
            Assert.Equal(new[] { "C1", "2018/03/01", "2028/02/28", "79", "<=", "3500" }, Fields(categories[1]));
        }

        private static string[] Fields(VehiculeCategorie c)
        {
            return new[] { c.Categorie, c.ValidFrom, c.ValidTo, c.Code, c.Sign, c.Value };
        }

        [Fact]
        public void SetDgDecodesDataTheCallerHolds()
        {
            Readers.Use(Readers.NewFolder());
            SeldeLor card = new SeldeLor();
            byte[] mrz = Encoding.ASCII.GetBytes("P<UTOSTEVENSON<<PETER<JOHN<<<<<<<<<<<<<<<<<<D231458907UTO3407127M9507122<<<<<<<<<<<<<<02");
            // The bytes before the MRZ are the tag and length header, which getDG1 keeps as part
            // of the data.
            byte[] dg1 = new byte[] { 0x61, 0x5B, 0x5F, 0x1F, 0x58 }.Concat(mrz).ToArray();

            // setDG1 is given the data followed by the 90 00 status word, and getDG1 returns it
            // without those two bytes.
            card.setDG1(dg1.Concat(new byte[] { 0x90, 0x00 }).ToArray());
            card.setDG2(File.ReadAllBytes(Path.Combine(Readers.Sample, Readers.PASSPORT, "DG2")));

            Assert.Equal(dg1, card.getDG1());
            Assert.Equal("STEVENSON", card.getSurname());
            Assert.Equal("PETER JOHN", card.getName());
            Assert.Equal("D23145890", card.getDocNum());
            // An optional data field made only of fillers comes back empty.
            Assert.Equal("", card.getOptionalData());
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, card.getPhoto().Take(2));
        }

        [Fact]
        public void PhotoIsTheFirstFacesImage()
        {
            SeldeLor card = Readers.Open(Readers.PASSPORT);
            // getPhoto is empty before DG2 is read. Afterwards the image begins with the JPEG
            // start marker FF D8 and ends with the end marker FF D9.
            Assert.Empty(card.getPhoto());
            card.readDG2();
            byte[] photo = card.getPhoto();

            Assert.Equal(new byte[] { 0xFF, 0xD8 }, photo.Take(2));
            Assert.Equal(new byte[] { 0xFF, 0xD9 }, photo.Skip(photo.Length - 2));

            card = Readers.Open(Readers.LICENCE);
            card.readDG6();
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, card.getPhoto().Take(2));
        }

        [Fact]
        public void SignatureIsDg7sImage()
        {
            SeldeLor card = Readers.Open(Readers.PASSPORT);
            card.readDG7();

            Assert.Equal(new byte[] { 0xFF, 0xD8 }, card.getSignature().Take(2));
        }

        [Fact]
        public void FingerTemplates()
        {
            SeldeLor card = Readers.Open(Readers.PASSPORT);
            card.readDG3();
            BiometricTemplate[] fingers = card.getFingersBiometricsTemplates();

            Assert.Equal(2, fingers.Length);
            Assert.Equal((byte)BiometricTypes.FINGERPRINT, Element(fingers[0].Header, 0x81));
            // A subtype combines side and finger with a bitwise OR.
            Assert.Equal((byte)(BiometricSubtypes.RIGHT | BiometricSubtypes.THUMB), Element(fingers[0].Header, 0x82));
            Assert.Equal((byte)(BiometricSubtypes.LEFT | BiometricSubtypes.POINTER_FINGER), Element(fingers[1].Header, 0x82));
            Assert.Equal("FIR", Encoding.ASCII.GetString(fingers[1].Data, 0, 3));
        }

        /// <summary>
        /// The first byte of an element of a biometric header template.
        /// </summary>
        private static byte Element(byte[] header, byte tag)
        {
            // Each element is one tag byte, one length byte and that many value bytes, so i jumps
            // by 2 plus the length until it lands on the tag. For a header 81 01 x 82 01 y, tag 82
            // is found at i = 3 and y is returned. The tag must be present.
            int i = 0;
            while (header[i] != tag)
            {
                i += 2 + header[i + 1];
            }
            return header[i + 2];
        }

        [Fact]
        public void IrisAndFacialTemplates()
        {
            SeldeLor card = Readers.Open(Readers.PASSPORT);
            card.readDG2();
            card.readDG4();
            BiometricTemplate[] iris = card.getIrisBiometricsTemplates();
            BiometricTemplate[] faces = card.getFacialTemplates();

            Assert.Single(iris);
            Assert.Equal((byte)BiometricTypes.IRIS, Element(iris[0].Header, 0x81));
            Assert.Equal("IIR", Encoding.ASCII.GetString(iris[0].Data, 0, 3));
            Assert.Single(faces);
            Assert.Equal((byte)BiometricTypes.FACIAL_FEATURES, Element(faces[0].Header, 0x81));
            Assert.Equal("FAC", Encoding.ASCII.GetString(faces[0].Data, 0, 3));
        }

        [Fact]
        public void CheckDigits()
        {
            // MRZ check digits weight the values 7, 3, 1 in turn, with A=10 and so on, and keep
            // the sum modulo 10. L898902C3 gives 21·7+8·3+9+8·7+9·3+0+2·7+12·3+3 = 316, so only a
            // final 6 passes.
            Assert.True(SeldeLor.calculateChecksum("L898902C36"));
            Assert.False(SeldeLor.calculateChecksum("L898902C35"));
            // 7·7+4·3+0+8·7+1·3+2 = 122, giving '2'.
            Assert.Equal('2', SeldeLor.computeChecksum("740812"));
            // The composite digit covers document number, birth date, expiry date and optional
            // data with their own digits, and it matches the final 0 of the sample MRZ.
            Assert.Equal('0', SeldeLor.computeChecksum("L898902C3674081221204159ZE184226B<<<<<1"));
        }

        [Fact]
        public void CountryNames()
        {
            SeldeLor card = new SeldeLor();

            Assert.Equal("Germany", card.getCountryName("DEU"));
            // An unknown code gives an empty name rather than an error.
            Assert.Equal("", card.getCountryName("UTO"));
        }
    }
}
