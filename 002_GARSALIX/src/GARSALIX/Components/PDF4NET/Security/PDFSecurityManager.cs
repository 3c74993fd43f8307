/*
 * Implements the PDF standard security handler for one document: password padding, owner and user
 * key derivation, the permission value, and per-object RC4 or AES encryption. Callers set the
 * passwords, permission flags, algorithm, key size and document ID, then call
 * ComputeEncryptionKeys, which pads the passwords and derives the owner key, the document key and
 * the user key, in that order. EncryptData, DecryptData and CreateEncryptDictionary all read the
 * fields that call leaves behind. When opening a file, ValidateUserKey checks a user password
 * against the stored keys, and AuthenticateOwner first recovers the user password from the stored
 * owner key. All RC4 work goes through one shared state buffer, and all MD5 work through one
 * hasher created by the key-derivation calls.
 */
namespace GARSALIX.Components.PDF4NET.Security
{
    using GARSALIX.Components.PDF4NET.Encryption;
    using GARSALIX.Components.PDF4NET.Cos;
    using System;
    using System.IO;
    using System.Security.Cryptography;

    /// <summary>
    /// Implementation of the PDF standard security handler.
    /// In addition to the standard user/owner passwords and document permissions, it supports
    /// additional user controlled privileges such as text copy and accessibility.
    /// </summary>
    public partial class PDFSecurityManager
    {
        #region Fields

        /// <summary>
        /// When false, key derivation appends four 0xFF bytes, and CreateEncryptDictionary switches
        /// RC4 output to the version 4 layout with an /EncryptMetadata false entry.
        /// </summary>
        private bool encryptMetadata;
        private EncryptionAlgorithm encryptionAlgorithm;
        private byte[] userPassword;
        private byte[] ownerPassword;
        private EncryptionKeySize keySize;
        private bool allowPrint;
        private bool fullQualityPrint;
        private bool allowModifyDocument;
        private bool allowInteractiveEdit;
        private bool allowFormsFill;
        private bool allowAssembleDocument;
        private bool allowExtractContent;
        private bool allowAccessibilityExtractContent;
        /// <summary>
        /// Revision of an imported file. The value 3 turns on the 50-round hashing and the 20-pass
        /// RC4 paths even when the key size is 40 bits.
        /// </summary>
        private int sourceRevision;
        private bool isImported;
        /// <summary>
        /// When nonzero, Permissions returns this value unchanged and ignores every allow flag.
        /// </summary>
        private long importedPermissions;
        private byte[] documentId;
        /// <summary>
        /// Document key derived by ComputeEncryptionKey: 5 bytes for 40-bit keys and 16 bytes for
        /// 128-bit keys.
        /// </summary>
        private byte[] encryptionKey;
        /// <summary>
        /// Number of bytes taken from each per-object hash. It stays 0 until ComputeEncryptionKeys
        /// runs, so object keys are empty before that call.
        /// </summary>
        private int objectKeyLength;
        private MD5CryptoServiceProvider md5;
        /// <summary>
        /// 32-byte table that fills out short or missing passwords and forms the input to the user
        /// key.
        /// </summary>
        private byte[] passwordPadding;
        /// <summary>
        /// Four bytes appended to the object-key input only when AES is selected.
        /// </summary>
        private byte[] aesSalt;
        /// <summary>
        /// 256-byte RC4 permutation shared by InitializeRC4 and ApplyRC4. Every RC4 step in the
        /// class overwrites it, so calls on one instance must not overlap.
        /// </summary>
        private byte[] rc4State;
        /// <summary>
        /// 32-byte owner key, written to /O and mixed into the document key.
        /// </summary>
        private byte[] ownerKey;
        private byte[] paddedOwnerPassword;
        /// <summary>
        /// 32-byte user key, written to /U and compared by ValidateUserKey.
        /// </summary>
        private byte[] userKey;
        private byte[] paddedUserPassword;

        #endregion

        #region Constructors

        /// <summary>
        /// Basic constructor.
        /// </summary>
        public PDFSecurityManager()
        {
            this.passwordPadding = new byte[] { 40, 0xbf, 0x4e, 0x5e, 0x4e, 0x75, 0x8a, 0x41, 100, 0, 0x4e, 0x56, 0xff, 0xfa, 1, 8, 0x2e, 0x2e, 0, 0xb6, 0xd0, 0x68, 0x3e, 0x80, 0x2f, 12, 0xa9, 0xfe, 100, 0x53, 0x69, 0x7a };
            this.aesSalt = new byte[] { 0x73, 0x41, 0x6c, 0x54 };
            this.rc4State = new byte[0x100];
            // Defaults are 128-bit RC4, every permission allowed and metadata encrypted. With no
            // passwords set, PadPasswords falls back to the padding table for both passwords.
            this.keySize = EncryptionKeySize.Use128BitKey;
            this.encryptMetadata = true;
            this.allowPrint = true;
            this.fullQualityPrint = true;
            this.allowModifyDocument = true;
            this.allowInteractiveEdit = true;
            this.allowFormsFill = true;
            this.allowAssembleDocument = true;
            this.allowExtractContent = true;
            this.allowAccessibilityExtractContent = true;
            this.encryptionAlgorithm = EncryptionAlgorithm.RC4;
            this.userPassword = null;
            this.ownerPassword = null;
            // These four 32-byte buffers are allocated once here, and later steps overwrite them
            // in place instead of replacing them.
            this.ownerKey = new byte[0x20];
            this.paddedOwnerPassword = new byte[0x20];
            this.userKey = new byte[0x20];
            this.paddedUserPassword = new byte[0x20];
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds every key from the current user password and the stored owner key, then
        /// compares the freshly computed user key with the one read from the file. It returns false
        /// at the first differing byte.
        /// </summary>
        internal bool ValidateUserKey(byte[] expectedUserKey, byte[] storedOwnerKey)
        {
            bool isValid = true;
            this.ComputeEncryptionKeys(storedOwnerKey);
            // For 128-bit keys or revision 3, only 16 bytes are compared, because ComputeUserKey
            // fills bytes 16 to 31 with random values. Otherwise all 32 bytes of the RC4 output
            // must match.
            int length = ((this.keySize == EncryptionKeySize.Use128BitKey) || (this.sourceRevision == 3)) ? 16 : 0x20;
            for (int i = 0; i < length; i++)
            {
                if (expectedUserKey[i] != this.userKey[i])
                {
                    isValid = false;
                    break;
                }
            }
            return isValid;
        }

        /// <summary>
        /// Treats the current owner password as a candidate. It decrypts the stored owner key to
        /// recover the padded user password, stores that as the user password, then delegates the
        /// check to ValidateUserKey. A wrong owner password yields a wrong user password and
        /// therefore false.
        /// </summary>
        internal bool AuthenticateOwner(byte[] expectedUserKey, byte[] storedOwnerKey)
        {
            this.md5 = new MD5CryptoServiceProvider();
            this.PadPasswords();
            // The owner password is hashed the same way ComputeOwnerKey hashes it, so the RC4 key
            // here matches the one that produced the stored /O value.
            byte[] hash = this.md5.ComputeHash(this.paddedOwnerPassword);
            if ((this.keySize == EncryptionKeySize.Use128BitKey) || (this.sourceRevision == 3))
            {
                for (int i = 0; i < 50; i++)
                {
                    hash = this.md5.ComputeHash(hash);
                }
            }
            // Takes the first 16 hash bytes for 128-bit keys and the first 5 bytes otherwise. For
            // example, a 40-bit key uses hash bytes 0 to 4.
            byte[] rc4Key = new byte[(this.keySize == EncryptionKeySize.Use128BitKey) ? 0x10 : 5];
            Array.Copy(hash, 0, rc4Key, 0, rc4Key.Length);
            byte[] password = new byte[0x20];
            // A 40-bit key without revision 3 needs only one RC4 pass. In that case the stored
            // owner key's length sets how many bytes are written into the 32-byte result.
            if ((this.keySize == EncryptionKeySize.Use40BitKey) && (this.sourceRevision != 3))
            {
                this.InitializeRC4(rc4Key, 0, rc4Key.Length);
                this.ApplyRC4(storedOwnerKey, 0, storedOwnerKey.Length, password);
            }
            else
            {
                Array.Copy(storedOwnerKey, 0, password, 0, password.Length);
                // Undoes the 20 encryption passes in reverse order, with XOR values 19 down to 0.
                // Pass 0 uses the unmodified hash bytes, matching the first pass in
                // ComputeOwnerKey. RC4 is symmetric, so each pass reverses one encryption pass.
                for (int j = 0x13; j >= 0; j--)
                {
                    for (int k = 0; k < rc4Key.Length; k++)
                    {
                        rc4Key[k] = (byte)(hash[k] ^ j);
                    }
                    this.InitializeRC4(rc4Key, 0, rc4Key.Length);
                    this.ApplyRC4(password, 0, password.Length, password);
                }
            }
            // From here on the user password is the recovered 32-byte padded value, not the
            // caller's original input.
            this.userPassword = password;
            return this.ValidateUserKey(expectedUserKey, storedOwnerKey);
        }

        /// <summary>
        /// Encrypts one string or stream body with a key derived from its object and generation
        /// numbers. RC4 output has the same length as the input. Any algorithm other than RC4 or
        /// AES returns null.
        /// </summary>
        internal byte[] EncryptData(byte[] data, int objectNumber, int generationNumber)
        {
            byte[] buffer = null;
            if (this.encryptionAlgorithm == EncryptionAlgorithm.RC4)
            {
                byte[] key = this.ComputeObjectKey(objectNumber, generationNumber);
                this.InitializeRC4(key, 0, key.Length);
                buffer = new byte[data.Length];
                this.ApplyRC4(data, 0, data.Length, buffer);
                return buffer;
            }
            if (this.encryptionAlgorithm == EncryptionAlgorithm.AES)
            {
                // Each AES call draws a fresh random 16-byte IV, so encrypting the same data twice
                // gives different output.
                byte[] iv = new byte[0x10];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(iv);
                }
                byte[] objectKey = this.ComputeObjectKey(objectNumber, generationNumber);
                PDFAesStreamCipher aes = new PDFAesStreamCipher(true, objectKey, iv);
                return aes.EncryptStream(data);
            }
            // Reached only when the algorithm is neither RC4 nor AES, and buffer is still null at
            // this point.
            return buffer;
        }

        /// <summary>
        /// Reverses EncryptData for one object. The per-object key must come from the same object
        /// and generation numbers that were used for encryption.
        /// </summary>
        internal byte[] DecryptData(byte[] data, int objectNumber, int generationNumber)
        {
            if (this.encryptionAlgorithm == EncryptionAlgorithm.RC4)
            {
                byte[] key = this.ComputeObjectKey(objectNumber, generationNumber);
                this.InitializeRC4(key, 0, key.Length);
                byte[] output = new byte[data.Length];
                this.ApplyRC4(data, 0, data.Length, output);
                return output;
            }
            // AES input is read as a 16-byte IV followed by the ciphertext. Input of 16 bytes or
            // less skips this branch and returns null.
            if ((this.encryptionAlgorithm == EncryptionAlgorithm.AES) && (data.Length > 0x10))
            {
                byte[] iv = new byte[0x10];
                Array.Copy(data, 0, iv, 0, iv.Length);
                byte[] cipherText = new byte[data.Length - iv.Length];
                Array.Copy(data, iv.Length, cipherText, 0, cipherText.Length);
                // The cipher is built with false as its first argument, where EncryptData passes
                // true, and is then run over the ciphertext only.
                byte[] sessionKey = this.ComputeObjectKey(objectNumber, generationNumber);
                PDFAesStreamCipher aes = new PDFAesStreamCipher(false, sessionKey, iv);
                try
                {
                    return aes.EncryptStream(cipherText);
                }
                catch (Exception)
                {
                }
            }
            // Reached for too-short AES input and for any exception from the cipher, which is
            // swallowed, so callers must handle a null result.
            return null;
        }
        /// <summary>
        /// Builds the /Encrypt dictionary from the owner key, user key and permissions, so
        /// ComputeEncryptionKeys must run first or /O and /U will hold zeros.
        /// </summary>
        internal PDFCosObject CreateEncryptDictionary()
        {
            int keyLength;
            int version;
            int revision;
            string cryptFilterMethod;
            // AES always uses a 128-bit length and version 4, revision 4, with the AESV2 filter
            // method. RC4 picks among the three layouts below.
            if (this.encryptionAlgorithm == EncryptionAlgorithm.AES)
            {
                keyLength = 0x80;
                version = 4;
                revision = 4;
                cryptFilterMethod = "/AESV2";
            }
            else
            {
                cryptFilterMethod = "/V2";
                // Unencrypted metadata needs the crypt-filter layout, so RC4 moves to version 4
                // with a 128-bit length even if a 40-bit key size was chosen.
                if (!this.encryptMetadata)
                {
                    keyLength = 0x80;
                    version = 4;
                    revision = 4;
                }
                else if (this.keySize == EncryptionKeySize.Use128BitKey)
                {
                    keyLength = 0x80;
                    version = 2;
                    revision = 3;
                }
                else
                {
                    keyLength = 40;
                    version = 1;
                    revision = 2;
                }
            }
            PDFDictionary dictionary = new PDFDictionary();
            dictionary["/Filter"] = new PDFName("/Standard");
            dictionary["/Length"] = new PDFNumber((double)keyLength);
            dictionary["/O"] = new PDFString(this.ownerKey);
            dictionary["/U"] = new PDFString(this.userKey);
            // The permission value is cast to int, so the top bit makes it negative. For example,
            // 4294967292 becomes -4.
            dictionary["/P"] = new PDFNumber((double)(int)this.Permissions);
            dictionary["/V"] = new PDFNumber((double)version);
            dictionary["/R"] = new PDFNumber((double)revision);
            // Only the crypt-filter layouts get /StmF, /StrF and a /CF entry naming one StdCF
            // filter, which applies to both streams and strings.
            if (((version == 4) && (revision == 4)) || ((version == 5) && (revision == 5)))
            {
                dictionary["/StmF"] = new PDFName("/StdCF");
                dictionary["/StrF"] = new PDFName("/StdCF");
                PDFDictionary cryptFilter = new PDFDictionary();
                cryptFilter["/CFM"] = new PDFName(cryptFilterMethod);
                cryptFilter["/AuthEvent"] = new PDFName("/DocOpen");
                cryptFilter["/Length"] = new PDFNumber((double)keyLength);
                PDFDictionary cryptFilters = new PDFDictionary();
                cryptFilters["/StdCF"] = cryptFilter;
                dictionary["/CF"] = cryptFilters;
                if (!this.encryptMetadata)
                {
                    dictionary["/EncryptMetadata"] = new PDFBoolean(false);
                }
            }
            return new PDFCosObject(dictionary);
        }
        /// <summary>
        /// Entry point for key setup; pass null to create a new owner key, or the stored /O bytes
        /// when opening a file. The order matters: the owner key needs the padded passwords, the
        /// document key needs the owner key, and the user key needs the document key.
        /// </summary>
        internal void ComputeEncryptionKeys(byte[] storedOwnerKey)
        {
            // A new hasher is created on every call, and ComputeObjectKey later reuses it, so this
            // call must come before any EncryptData or DecryptData call.
            this.md5 = new MD5CryptoServiceProvider();
            this.PadPasswords();
            this.ComputeOwnerKey(storedOwnerKey);
            this.ComputeEncryptionKey();
            this.ComputeUserKey();
            // Object keys are 16 bytes for 128-bit keys and 10 bytes otherwise. Ten is the 5-byte
            // document key plus 5 bytes of object and generation number.
            if (this.keySize == EncryptionKeySize.Use128BitKey)
            {
                this.objectKeyLength = 0x10;
            }
            else
            {
                this.objectKeyLength = 10;
            }
        }

        /// <summary>
        /// Builds the 32-byte padded forms of both passwords. Longer passwords are cut to 32 bytes,
        /// and shorter ones are filled from the start of the padding table.
        /// </summary>
        private void PadPasswords()
        {
            if (this.userPassword == null)
            {
                Array.Copy(this.passwordPadding, 0, this.paddedUserPassword, 0, 0x20);
            }
            else
            {
                Array.Copy(this.userPassword, 0, this.paddedUserPassword, 0, Math.Min(this.userPassword.Length, 0x20));
                if (this.userPassword.Length < 0x20)
                {
                    // For example, a 5-byte password fills bytes 0 to 4, and padding bytes 0 to 26
                    // fill positions 5 to 31. An empty array ends up equal to the full padding,
                    // just like null.
                    Array.Copy(this.passwordPadding, 0, this.paddedUserPassword, this.userPassword.Length, 0x20 - this.userPassword.Length);
                }
            }
            // A null or empty owner password reuses the padded user password, so the user password
            // then also opens the document as owner.
            if ((this.ownerPassword == null) || (this.ownerPassword.Length == 0))
            {
                Array.Copy(this.paddedUserPassword, 0, this.paddedOwnerPassword, 0, 0x20);
            }
            else
            {
                Array.Copy(this.ownerPassword, 0, this.paddedOwnerPassword, 0, Math.Min(this.ownerPassword.Length, 0x20));
                if (this.ownerPassword.Length < 0x20)
                {
                    Array.Copy(this.passwordPadding, 0, this.paddedOwnerPassword, this.ownerPassword.Length, 0x20 - this.ownerPassword.Length);
                }
            }
        }

        /// <summary>
        /// Hashes the padded user password, the owner key, the permissions, the document ID and the
        /// optional metadata marker, in that order. It keeps the first 5 or 16 bytes of the hash.
        /// </summary>
        private void ComputeEncryptionKey()
        {
            this.encryptionKey = new byte[(this.keySize == EncryptionKeySize.Use128BitKey) ? 0x10 : 5];
            MemoryStream stream = new MemoryStream();
            stream.Write(this.paddedUserPassword, 0, this.paddedUserPassword.Length);
            stream.Write(this.ownerKey, 0, this.ownerKey.Length);
            // Permissions are written as four little-endian bytes. For example, 0xFFFFFFFC is
            // written as FC FF FF FF.
            long permissions = this.Permissions;
            byte[] buffer = new byte[4];
            buffer[0] = (byte)permissions;
            buffer[1] = (byte)(permissions >> 8);
            buffer[2] = (byte)(permissions >> 0x10);
            buffer[3] = (byte)(permissions >> 0x18);
            stream.Write(buffer, 0, 4);
            // With no document ID set, that part of the input is simply left out, so the key then
            // depends only on the passwords and permissions.
            if (this.documentId != null)
            {
                stream.Write(this.documentId, 0, this.documentId.Length);
            }
            if (!this.encryptMetadata)
            {
                stream.WriteByte(0xff);
                stream.WriteByte(0xff);
                stream.WriteByte(0xff);
                stream.WriteByte(0xff);
            }
            byte[] hash = this.md5.ComputeHash(stream.ToArray());
            Array.Copy(hash, 0, this.encryptionKey, 0, this.encryptionKey.Length);
            // Each of the 50 rounds hashes only the current key bytes (16 for 128-bit), not the
            // full 16-byte digest, and keeps the same number of bytes.
            if ((this.keySize == EncryptionKeySize.Use128BitKey) || (this.sourceRevision == 3))
            {
                for (int i = 0; i < 50; i++)
                {
                    Array.Copy(this.md5.ComputeHash(this.encryptionKey), 0, this.encryptionKey, 0, this.encryptionKey.Length);
                    this.md5.Initialize();
                }
            }
        }
        /// <summary>
        /// With no stored key, derives the owner key by RC4-encrypting the padded user password
        /// under a key hashed from the padded owner password. With a stored key, copies its first
        /// 32 bytes.
        /// </summary>
        private void ComputeOwnerKey(byte[] storedOwnerKey)
        {
            if (storedOwnerKey == null)
            {
                byte[] hash = this.md5.ComputeHash(this.paddedOwnerPassword);
                if ((this.keySize == EncryptionKeySize.Use128BitKey) || (this.sourceRevision == 3))
                {
                    for (int i = 0; i < 50; i++)
                    {
                        hash = this.md5.ComputeHash(hash);
                    }
                }
                byte[] rc4Key = new byte[(this.keySize == EncryptionKeySize.Use128BitKey) ? 0x10 : 5];
                Array.Copy(hash, 0, rc4Key, 0, rc4Key.Length);
                this.InitializeRC4(rc4Key, 0, rc4Key.Length);
                // The first pass uses the plain hash bytes as the key and writes all 32 bytes into
                // the owner key.
                this.ApplyRC4(this.paddedUserPassword, 0, this.ownerKey.Length, this.ownerKey);
                if ((this.keySize == EncryptionKeySize.Use128BitKey) || (this.sourceRevision == 3))
                {
                    // Passes 1 to 19 re-encrypt the owner key in place, with each key byte XORed
                    // with the pass number. AuthenticateOwner runs these passes in reverse order.
                    for (int j = 1; j < 20; j++)
                    {
                        for (int k = 0; k < rc4Key.Length; k++)
                        {
                            rc4Key[k] = (byte)(hash[k] ^ j);
                        }
                        this.InitializeRC4(rc4Key, 0, rc4Key.Length);
                        this.ApplyRC4(this.ownerKey, 0, this.ownerKey.Length, this.ownerKey);
                    }
                }
            }
            else
            {
                Array.Copy(storedOwnerKey, 0, this.ownerKey, 0, this.ownerKey.Length);
            }
        }
        /// <summary>
        /// Derives the 32-byte user key that is written to /U and later checked by ValidateUserKey.
        /// It depends on the document key, so ComputeEncryptionKey must run first.
        /// </summary>
        private void ComputeUserKey()
        {
            if ((this.keySize == EncryptionKeySize.Use128BitKey) || (this.sourceRevision == 3))
            {
                MemoryStream stream = new MemoryStream();
                stream.Write(this.passwordPadding, 0, this.passwordPadding.Length);
                if (this.documentId != null)
                {
                    stream.Write(this.documentId, 0, this.documentId.Length);
                }
                // For 128-bit keys or revision 3, the MD5 of the padding table plus the document
                // ID gives the first 16 bytes, which are then encrypted 20 times.
                byte[] buffer = this.md5.ComputeHash(stream.ToArray());
                Array.Copy(buffer, 0, this.userKey, 0, 0x10);
                this.InitializeRC4(this.encryptionKey, 0, this.encryptionKey.Length);
                this.ApplyRC4(this.userKey, 0, this.userKey.Length, this.userKey);
                for (int i = 1; i < 20; i++)
                {
                    for (int j = 0; j < this.encryptionKey.Length; j++)
                    {
                        // The hash buffer is reused as scratch space for the XORed key. That works
                        // because it holds 16 bytes and the document key has at most 16.
                        buffer[j] = (byte)(this.encryptionKey[j] ^ i);
                    }
                    this.InitializeRC4(buffer, 0, this.encryptionKey.Length);
                    this.ApplyRC4(this.userKey, 0, 0x10, this.userKey);
                }
                // The last 16 bytes are random and differ on every call, which is why
                // ValidateUserKey compares only the first 16 bytes.
                System.Random random = new System.Random();
                for (int k = 0x10; k < 0x20; k++)
                {
                    this.userKey[k] = (byte)random.Next(0x100);
                }
            }
            else
            {
                // For 40-bit keys without revision 3, the user key is the padding table
                // RC4-encrypted once under the document key.
                this.InitializeRC4(this.encryptionKey, 0, this.encryptionKey.Length);
                this.ApplyRC4(this.passwordPadding, 0, this.passwordPadding.Length, this.userKey);
            }
        }

        /// <summary>
        /// Derives a per-object key from the MD5 of the document key, the object and generation
        /// bytes, and, for AES only, the salt. It keeps objectKeyLength bytes of the hash.
        /// </summary>
        private byte[] ComputeObjectKey(int objectNumber, int generationNumber)
        {
            // Uses the low three bytes of the object number and the low two bytes of the
            // generation, little-endian. For example, object 10, generation 0 gives 0A 00 00 00
            // 00. Object numbers above 0xFFFFFF lose their high bits.
            byte[] buffer = new byte[5];
            buffer[0] = (byte) objectNumber;
            buffer[1] = (byte) (objectNumber >> 8);
            buffer[2] = (byte) (objectNumber >> 0x10);
            buffer[3] = (byte) generationNumber;
            buffer[4] = (byte) (generationNumber >> 8);
            MemoryStream stream = new MemoryStream();
            stream.Write(this.encryptionKey, 0, this.encryptionKey.Length);
            stream.Write(buffer, 0, buffer.Length);
            if (this.encryptionAlgorithm == EncryptionAlgorithm.AES)
            {
                stream.Write(this.aesSalt, 0, this.aesSalt.Length);
            }
            byte[] hash = this.md5.ComputeHash(stream.ToArray());
            byte[] objectKey = new byte[this.objectKeyLength];
            Array.Copy(hash, 0, objectKey, 0, this.objectKeyLength);
            return objectKey;
        }

        /// <summary>
        /// Resets the shared state to the identity permutation, then mixes the key in by cycling
        /// through key bytes offset to offset plus length minus 1.
        /// </summary>
        private void InitializeRC4(byte[] key, int offset, int length)
        {
            int keyIndex = 0;
            int stateIndex = 0;
            for (int i = 0; i < 0x100; i++)
            {
                this.rc4State[i] = (byte)i;
            }
            for (int j = 0; j < 0x100; j++)
            {
                byte temp;
                // The key is read cyclically through keyIndex, so a 5-byte key repeats about 51
                // times over the 256 swaps.
                stateIndex = ((key[keyIndex + offset] + this.rc4State[j]) + stateIndex) & 0xff;
                temp = this.rc4State[j];
                this.rc4State[j] = this.rc4State[stateIndex];
                this.rc4State[stateIndex] = temp;
                keyIndex = (keyIndex + 1) % length;
            }
        }

        /// <summary>
        /// XORs length bytes of input, starting at offset, with the RC4 keystream and writes them
        /// to the output from index 0. Input and output may be the same array.
        /// </summary>
        private void ApplyRC4(byte[] input, int offset, int length, byte[] output)
        {
            length += offset;
            // x and y restart at zero on every call, so each call must follow its own
            // InitializeRC4; every caller in this class does this.
            int x = 0;
            int y = 0;
            for (int i = offset; i < length; i++)
            {
                x = (x + 1) & 0xff;
                y = (this.rc4State[x] + y) & 0xff;
                byte temp = this.rc4State[x];
                this.rc4State[x] = this.rc4State[y];
                this.rc4State[y] = temp;
                // Each input byte is read before the output byte at the same position is written,
                // which is what makes in-place encryption work.
                output[i - offset] = (byte)(input[i] ^ this.rc4State[(this.rc4State[x] + this.rc4State[y]) & 0xff]);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Specifies whether metadata in the PDF file is encrypted.
        /// </summary>
        public bool EncryptMetadata
        {
            get
            {
                return this.encryptMetadata;
            }
            set
            {
                this.encryptMetadata = value;
            }
        }

        /// <summary>
        /// Gets or set the encryption algorithm used.
        /// </summary>
        public EncryptionAlgorithm EncryptionAlgorithm
        {
            get
            {
                return this.encryptionAlgorithm;
            }
            set
            {
                if (this.encryptionAlgorithm != value)
                {
                    this.encryptionAlgorithm = value;
                    // Switching to AES forces a 128-bit key size. Switching back to RC4 leaves the
                    // key size unchanged.
                    if (this.encryptionAlgorithm == EncryptionAlgorithm.AES)
                    {
                        this.keySize = EncryptionKeySize.Use128BitKey;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the user password.
        /// </summary>
        public byte[] UserPassword
        {
            get
            {
                return this.userPassword;
            }
            set
            {
                this.userPassword = value;
            }
        }

        /// <summary>
        /// Gets or sets the owner password.
        /// </summary>
        public byte[] OwnerPassword
        {
            get
            {
                return this.ownerPassword;
            }
            set
            {
                this.ownerPassword = value;
            }
        }

        /// <summary>
        /// Gets or sets the key size to be used during encryption.
        /// </summary>
        /// <remarks>Default value: 128-bit key</remarks>
        /// <exception cref="ArgumentOutOfRangeException">Throws if value specifies 40-bit key while using AES encryption.</exception>
        public EncryptionKeySize KeySize
        {
            get
            {
                return this.keySize;
            }
            set
            {
                // This check covers only keys set after AES has been chosen. A 40-bit size set
                // earlier is overridden by the EncryptionAlgorithm setter instead.
                if ((this.encryptionAlgorithm == EncryptionAlgorithm.AES) && (value == EncryptionKeySize.Use40BitKey))
                {
                    throw new ArgumentOutOfRangeException("KeySize", "AES encryption supports only 128bit and 256bit keys.");
                }
                this.keySize = value;
            }
        }

        /// <summary>
        /// Gets or sets whether printing of the document is allowed.
        /// </summary>
        /// <remarks>Default value: true</remarks>
        /// <seealso cref="FullQualityPrint"/>
        public bool AllowPrint
        {
            get
            {
                return this.allowPrint;
            }
            set
            {
                this.allowPrint = value;
            }
        }

        /// <summary>
        /// Gets or sets whether full quality printing of the document is allowed.
        /// </summary>
        /// <remarks>Default value: true</remarks>
        /// <seealso cref="AllowPrint"/>
        public bool FullQualityPrint
        {
            get
            {
                return this.fullQualityPrint;
            }
            set
            {
                this.fullQualityPrint = value;
            }
        }

        /// <summary>
        /// Gets or sets whether editing of the document contents is allowed.
        /// </summary>
        /// <remarks>Default value: true</remarks>
        public bool AllowModifyDocument
        {
            get
            {
                return this.allowModifyDocument;
            }
            set
            {
                this.allowModifyDocument = value;
            }
        }

        /// <summary>
        /// Gets or sets whether editing of the document annotations is allowed.
        /// </summary>
        /// <remarks>Default value: true</remarks>
        public bool AllowInteractiveEdit
        {
            get
            {
                return this.allowInteractiveEdit;
            }
            set
            {
                this.allowInteractiveEdit = value;
            }
        }

        /// <summary>
        /// Gets or sets whether filling in forms is allowed.
        /// </summary>
        /// <remarks>Default value: true</remarks>
        public bool AllowFormsFill
        {
            get
            {
                return this.allowFormsFill;
            }
            set
            {
                this.allowFormsFill = value;
            }
        }

        /// <summary>
        /// Gets or sets whether document assembly is allowed.
        /// </summary>
        /// <remarks>Default value: true</remarks>
        public bool AllowAssembleDocument
        {
            get
            {
                return this.allowAssembleDocument;
            }
            set
            {
                this.allowAssembleDocument = value;
            }
        }

        /// <summary>
        /// Gets or sets whether text and graphics extraction from the PDF file is allowed.
        /// </summary>
        /// <remarks>Default value: true</remarks>
        public bool AllowExtractContent
        {
            get
            {
                return this.allowExtractContent;
            }
            set
            {
                this.allowExtractContent = value;
            }
        }

        /// <summary>
        /// Gets or sets whether text extraction from the PDF document is allowed for accessibility.
        /// </summary>
        /// <remarks>Default value: true</remarks>
        public bool AllowAccessibilityExtractContent
        {
            get
            {
                return this.allowAccessibilityExtractContent;
            }
            set
            {
                this.allowAccessibilityExtractContent = value;
            }
        }
        #endregion
        #region Internal Properties

        internal int SourceRevision
        {
            get
            {
                return this.sourceRevision;
            }
            set
            {
                this.sourceRevision = value;
            }
        }

        internal bool IsImported
        {
            get
            {
                return this.isImported;
            }
            set
            {
                this.isImported = value;
            }
        }

        internal long ImportedPermissions
        {
            get
            {
                return this.importedPermissions;
            }
            set
            {
                this.importedPermissions = value;
            }
        }

        /// <summary>
        /// Builds the permission value from the allow flags unless an imported value is set. A
        /// nonzero imported value is returned as it stands.
        /// </summary>
        internal long Permissions
        {
            get
            {
                if (this.importedPermissions == 0L)
                {
                    // 4294963392 is 0xFFFFF0C0. All eight flag bits added below are clear in it,
                    // so each addition sets exactly one bit. With every flag allowed, the sum adds
                    // 0xF3C, giving 0xFFFFFFFC, which is 4294967292.
                    long permissions = 4294963392L;
                    if (this.allowPrint)
                    {
                        permissions += 4L;
                        // The full-quality bit is added only when printing itself is allowed, so
                        // turning off AllowPrint also clears full-quality printing.
                        if (this.fullQualityPrint)
                        {
                            permissions += 0x800L;
                        }
                    }
                    if (this.allowModifyDocument)
                    {
                        permissions += 8L;
                    }
                    if (this.allowInteractiveEdit)
                    {
                        permissions += 0x20L;
                    }
                    if (this.allowFormsFill)
                    {
                        permissions += 0x100L;
                    }
                    if (this.allowAssembleDocument)
                    {
                        permissions += 0x400L;
                    }
                    if (this.allowExtractContent)
                    {
                        permissions += 0x10L;
                    }
                    if (this.allowAccessibilityExtractContent)
                    {
                        permissions += 0x200L;
                    }
                    return permissions;
                }
                return this.importedPermissions;
            }
        }

        /// <summary>
        /// The document ID bytes are hashed into both the document key and the revision 3 user key,
        /// so they must be set before ComputeEncryptionKeys.
        /// </summary>
        internal byte[] DocumentID
        {
            get
            {
                return this.documentId;
            }
            set
            {
                this.documentId = value;
            }
        }

        /// <summary>
        /// Returns the internal 32-byte buffer itself, which the next ComputeEncryptionKeys call
        /// overwrites.
        /// </summary>
        internal byte[] UserKey
        {
            get
            {
                return this.userKey;
            }
        }
        #endregion
    }
}
