/*
 * Lists the smart card readers. For each reader holding a card, it connects, opens BAC on a
 * passport, reads EF.SOD and DG1, and prints the holder's fields. It then saves the face image and
 * prints the passive authentication result before disconnecting. If listing the readers fails, its
 * message is printed and the program ends. The same SeldeLor object serves every reader in turn,
 * so connect and disconnect bracket all the reads of one card.
 */
using System;
using System.IO;

namespace SeldeLor.Example
{
    /// <summary>
    /// Reads the document on every reader. The first argument is the MRZ information for BAC.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            SeldeLor card = new SeldeLor();
            String[] readers;

            try
            {
                readers = card.ListReaders();
            }
            catch (SCardException e)
            {
                Console.WriteLine(e.Message);
                return;
            }

            foreach (String reader in readers)
            {
                int type = card.connect(reader);
                // connect returns -1 when the reader has no card; any other value is cast to
                // APPLET_TYPES to print its name.
                Console.WriteLine(reader + ": " + (type == -1 ? "no card" : ((SeldeLor.APPLET_TYPES)type).ToString()));
                if (type == -1)
                {
                    continue;
                }
                bool licence = type == (int)SeldeLor.APPLET_TYPES.IDL;
                // A licence gets no BAC, since it has no access control; a passport gets the first
                // argument as MRZ information, or an empty string when there is none.
                if (!licence)
                {
                    Console.WriteLine("  BAC: " + card.establishBAC(args.Length > 0 ? args[0] : ""));
                }

                // EF.SOD is read before DG1 so that readDG1 can check DG1's hash against it.
                Console.WriteLine("  EF.SOD read: " + card.readEF_SOd());
                Console.WriteLine("  DG1: " + (SeldeLor.DG_RETURN_CODES)card.readDG1());
                if (licence)
                {
                    Console.WriteLine("  Names: " + card.getFamilyName() + ", " + card.getGivenNames());
                    Console.WriteLine("  Licence number: " + card.getLicenceNumber());
                    foreach (VehiculeCategorie c in card.getCategories())
                    {
                        Console.WriteLine("  Category " + c.Categorie + ": " + c.ValidFrom + " to " + c.ValidTo);
                    }
                }
                else
                {
                    Console.WriteLine("  Names: " + card.getSurname() + ", " + card.getName());
                    Console.WriteLine("  Document number: " + card.getDocNum());
                    Console.WriteLine("  Born: " + card.getBirthDate() + ", valid until: " + card.getValidityDate());
                }

                // The face is in DG6 on a licence and in DG2 on a passport. photo.jpg is rewritten
                // for each reader with a photo, so it ends up holding the last card's image.
                int face = licence ? card.readDG6() : card.readDG2();
                if (face != -1)
                {
                    byte[] photo = card.getPhoto();
                    File.WriteAllBytes("photo.jpg", photo);
                    Console.WriteLine("  Photo: photo.jpg, " + photo.Length + " bytes");
                }
                Console.WriteLine("  Passive authentication: " + (SeldeLor.DG_RETURN_CODES)card.passiveAuthentication());
                card.disconnect();
            }
        }
    }
}
