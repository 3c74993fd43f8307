/*
 * Checks encrypted saves by rebuilding the standard security handler's computations independently
 * of the library. RC4 and MD5 helpers feed FileKey, which OpensWith and Decrypt use, while
 * UserPasswordFromOwner works from /O alone. The theory saves a one-page document with a bookmark,
 * Info strings and the given permissions, then reopens it with PdfFile. It checks the /Encrypt
 * entries and decrypts strings and streams with per-object keys, comparing them with what was
 * written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Graphics;
using GARSALIX.Components.PDF4NET.Security;
using Xunit;

namespace GARSALIX.Tests
{
    /// <summary>
    /// Encrypted saves read back with the standard security handler's algorithms as the PDF
    /// reference gives them (key, /U and /O checks, object keys), written here on the
    /// framework's MD5 and AES and a few lines of RC4.
    /// </summary>
    public class SecurityTests
    {
        /// <summary>
        /// The fixed 32-byte filler used by Pad and as the plaintext behind /U.
        /// </summary>
        private static readonly byte[] Padding =
        {
            0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
            0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A
        };

        /// <summary>
        /// Key schedule, then keystream XOR; the same call encrypts and decrypts, and the key must
        /// not be empty because of i % key.Length.
        /// </summary>
        private static byte[] RC4(byte[] key, byte[] data)
        {
            byte[] s = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + key[i % key.Length]) & 0xFF;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
            }
            byte[] output = new byte[data.Length];
            for (int n = 0, x = 0, y = 0; n < data.Length; n++)
            {
                x = (x + 1) & 0xFF;
                y = (y + s[x]) & 0xFF;
                byte t = s[x]; s[x] = s[y]; s[y] = t;
                output[n] = (byte)(data[n] ^ s[(s[x] + s[y]) & 0xFF]);
            }
            return output;
        }

        /// <summary>
        /// Hashes the concatenation of all parts in one pass, so Md5(a, b) is MD5 of a followed by
        /// b.
        /// </summary>
        private static byte[] Md5(params byte[][] parts)
        {
            using (MD5 md5 = MD5.Create())
                return md5.ComputeHash(parts.SelectMany(p => p).ToArray());
        }

        /// <summary>
        /// Passwords are cut to 32 bytes; "user" keeps its 4 bytes plus the first 28 filler bytes.
        /// </summary>
        private static byte[] Pad(string password)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(password);
            return bytes.Concat(Padding).Take(32).ToArray();
        }

        /// <summary>Algorithm 2: the file key from a user password.</summary>
        private static byte[] FileKey(string password, Dictionary<string, object> encrypt, byte[] id)
        {
            // Key length in bytes: 40 bits gives 5, 128 gives 16.
            int length = (int)(double)encrypt["/Length"] / 8;
            int p = (int)(double)encrypt["/P"];
            // Hash input order is padded password, /O, the four bytes of /P, then the first ID
            // element.
            byte[] hash = Md5(Pad(password), (byte[])encrypt["/O"], BitConverter.GetBytes(p), id);
            // Revisions 3 and up rehash the first length bytes 50 more times.
            if ((double)encrypt["/R"] >= 3)
                for (int i = 0; i < 50; i++)
                    hash = Md5(hash.Take(length).ToArray());
            return hash.Take(length).ToArray();
        }

        /// <summary>Algorithms 4 and 5: the /U that the user password gives, compared as the
        /// reader does (32 bytes for revision 2, the first 16 after that).</summary>
        private static bool OpensWith(string password, Dictionary<string, object> encrypt, byte[] id)
        {
            byte[] key = FileKey(password, encrypt, id);
            byte[] u = (byte[])encrypt["/U"];
            // Revision 2 stores the encrypted filler itself, so all 32 bytes of /U must match.
            if ((double)encrypt["/R"] == 2)
                return RC4(key, Padding).SequenceEqual(u);
            byte[] value = RC4(key, Md5(Padding, id));
            // Nineteen more RC4 passes, each with every key byte XORed with the pass number 1 to
            // 19.
            for (int i = 1; i <= 19; i++)
                value = RC4(key.Select(k => (byte)(k ^ i)).ToArray(), value);
            // Only the first 16 bytes of /U carry the result; the rest is not compared.
            return value.SequenceEqual(u.Take(16));
        }

        /// <summary>Algorithm 7: the padded user password that /O gives up to the owner password.</summary>
        private static byte[] UserPasswordFromOwner(string owner, Dictionary<string, object> encrypt)
        {
            int length = (int)(double)encrypt["/Length"] / 8;
            bool revision2 = (double)encrypt["/R"] == 2;
            // The owner key uses neither /P nor the document ID, only the padded owner password.
            byte[] hash = Md5(Pad(owner));
            if (!revision2)
                for (int i = 0; i < 50; i++)
                    hash = Md5(hash);
            byte[] key = hash.Take(length).ToArray();
            byte[] value = (byte[])encrypt["/O"];
            // Revision 2 makes one pass with i = 0, leaving the key unchanged; later revisions
            // undo passes 19 down to 0 in reverse order.
            for (int i = revision2 ? 0 : 19; i >= 0; i--)
                value = RC4(key.Select(k => (byte)(k ^ i)).ToArray(), value);
            return value;
        }

        /// <summary>Algorithm 1: an object's key, then RC4 or AES-CBC with the IV ahead of the data.</summary>
        private static byte[] Decrypt(byte[] fileKey, bool aes, int objectNumber, byte[] data)
        {
            // Three low bytes of the object number, then two zero bytes for generation 0; object
            // 300 gives 2C 01 00 00 00.
            byte[] number = { (byte)objectNumber, (byte)(objectNumber >> 8), (byte)(objectNumber >> 16), 0, 0 };
            // The "sAlT" suffix is hashed only for AES.
            byte[] salt = aes ? Encoding.ASCII.GetBytes("sAlT") : new byte[0];
            // The object key is n + 5 bytes capped at 16: 10 for a 40-bit file key, 16 for a
            // 128-bit one.
            byte[] key = Md5(fileKey, number, salt).Take(Math.Min(fileKey.Length + 5, 16)).ToArray();
            if (!aes)
                return RC4(key, data);
            using (Aes cipher = Aes.Create())
            {
                cipher.Mode = CipherMode.CBC;
                cipher.Padding = PaddingMode.PKCS7;
                cipher.Key = key;
                // The first 16 bytes of the data are the IV; the remainder is PKCS7-padded CBC
                // ciphertext.
                cipher.IV = data.Take(16).ToArray();
                using (ICryptoTransform decryptor = cipher.CreateDecryptor())
                    return decryptor.TransformFinalBlock(data, 16, data.Length - 16);
            }
        }

        /// <summary>
        /// Expected /P adds one bit value per allowed permission: print 4, modify 8, extract 16,
        /// annotate 32, forms 256, accessibility 512, assemble 1024, full quality 2048. The second
        /// row allows full quality without print and adds no 2048.
        /// </summary>
        [Theory]
        // algorithm, key bits, owner password, print, full quality, modify, extract, annotate,
        // forms, accessibility, assemble; V, R; /P as the reference's bit positions give it
        [InlineData(EncryptionAlgorithm.RC4, 40, "owner", true, false, false, false, false, false, false, false, 1, 2, -3904 + 4)]
        [InlineData(EncryptionAlgorithm.RC4, 128, null, false, true, true, true, false, false, false, false, 2, 3, -3904 + 8 + 16)]
        [InlineData(EncryptionAlgorithm.AES, 128, "owner", true, true, false, false, true, true, true, true, 4, 4, -3904 + 4 + 2048 + 32 + 256 + 512 + 1024)]
        public void SavedDocumentDecryptsWithTheUserPasswordAndCarriesThePermissions(
            EncryptionAlgorithm algorithm, int bits, string owner, bool print, bool fullQuality, bool modify,
            bool extract, bool annotate, bool forms, bool accessibility, bool assemble, int version, int revision, int permissions)
        {
            PDFDocument document = new PDFDocument();
            PDFPage page = document.AddPage();
            document.Bookmarks.Add("First page", new PDFRgbColor(0, 0, 255), true, PDFBookmarkDisplayStyle.Bold, page, 700);
            document.DocumentInformation = new PDFDocumentInformation();
            document.DocumentInformation.Title = "Report";
            document.DocumentInformation.Author = "회계팀";
            document.SecurityManager = new PDFSecurityManager
            {
                UserPassword = Encoding.ASCII.GetBytes("user"),
                OwnerPassword = owner == null ? null : Encoding.ASCII.GetBytes(owner),
                AllowPrint = print,
                FullQualityPrint = fullQuality,
                AllowModifyDocument = modify,
                AllowExtractContent = extract,
                AllowInteractiveEdit = annotate,
                AllowFormsFill = forms,
                AllowAccessibilityExtractContent = accessibility,
                AllowAssembleDocument = assemble,
                EncryptionAlgorithm = algorithm,
                KeySize = bits == 40 ? EncryptionKeySize.Use40BitKey : EncryptionKeySize.Use128BitKey
            };
            PdfFile pdf = PDFDocumentTests.Reopen(document);

            // Dict accepts /Encrypt whether it is written directly or as a reference.
            Dictionary<string, object> encrypt = pdf.Dict(pdf.Trailer["/Encrypt"]);
            Assert.Equal("/Standard", encrypt["/Filter"].ToString());
            Assert.Equal((double)version, encrypt["/V"]);
            Assert.Equal((double)revision, encrypt["/R"]);
            Assert.Equal((double)bits, encrypt["/Length"]);
            Assert.Equal((double)permissions, encrypt["/P"]);
            bool aes = algorithm == EncryptionAlgorithm.AES;
            if (aes)
            {
                Assert.Equal("/StdCF", encrypt["/StmF"].ToString());
                Assert.Equal("/StdCF", encrypt["/StrF"].ToString());
                Assert.Equal("/AESV2", pdf.Dict(pdf.Dict(encrypt["/CF"])["/StdCF"])["/CFM"].ToString());
            }

            // The key derivation uses only the first element of /ID.
            byte[] id = (byte[])((List<object>)pdf.Trailer["/ID"])[0];
            Assert.True(OpensWith("user", encrypt, id));
            Assert.False(OpensWith("wrong", encrypt, id));
            // With no owner password, the row expects /O to have been built from the user
            // password, so "user" recovers itself.
            Assert.Equal(Pad("user"), UserPasswordFromOwner(owner ?? "user", encrypt));
            byte[] key = FileKey("user", encrypt, id);

            // Strings are decrypted with the key of the object that holds them, so /Info must be
            // an indirect reference here.
            int infoNumber = ((PdfFile.Ref)pdf.Trailer["/Info"]).Number;
            Dictionary<string, object> info = pdf.Dict(pdf.Trailer["/Info"]);
            Assert.Equal("Report", PdfFile.Text(Decrypt(key, aes, infoNumber, (byte[])info["/Title"])));
            // The Hangul author can only come back through the UTF-16BE branch of Text, so this
            // also checks how non-Latin strings are written.
            Assert.Equal("회계팀", PdfFile.Text(Decrypt(key, aes, infoNumber, (byte[])info["/Author"])));
            PdfFile.Ref bookmark = (PdfFile.Ref)pdf.Dict(pdf.Dict(pdf.Trailer["/Root"])["/Outlines"])["/First"];
            Assert.Equal("First page", PdfFile.Text(Decrypt(key, aes, bookmark.Number, (byte[])pdf.Dict(bookmark)["/Title"])));

            PdfFile.Ref kid = (PdfFile.Ref)((List<object>)pdf.Dict(pdf.Dict(pdf.Trailer["/Root"])["/Pages"])["/Kids"])[0];
            List<object> contents = (List<object>)pdf.Dict(kid)["/Contents"];
            // The page has several content streams; the second is the canvas drawing and the third
            // is the stamped text.
            PdfFile.Ref canvas = (PdfFile.Ref)contents[1], stamp = (PdfFile.Ref)contents[2];
            // Decryption comes first, then inflation, because compression is applied before
            // encryption.
            Assert.Equal("q\nQ\n", Encoding.ASCII.GetString(PdfFile.Inflate(
                Decrypt(key, aes, canvas.Number, ((PdfFile.Stream)pdf.Resolve(canvas)).Data))));
            // This stream is compared without inflating, so it is expected to be stored
            // uncompressed.
            Assert.Contains("evaluation version", Encoding.ASCII.GetString(
                Decrypt(key, aes, stamp.Number, ((PdfFile.Stream)pdf.Resolve(stamp)).Data)));
        }
    }
}
