/*
 * Builds a minimal PDF document and writes it as a classic file: header, object bodies,
 * cross-reference table, then trailer. The constructor creates a catalog linking an empty page
 * tree. SaveTo runs the writing steps in a fixed order, and they share state through fields: the
 * file ID is chosen first and read by the trailer, the encrypt dictionary is built while objects
 * are written and referenced later, and the xref step records the offset the trailer emits after
 * startxref.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Security;

namespace GARSALIX.Components.PDF4NET.FileStructure
{
    internal partial class PDFFileStructure
    {
        internal PDFFileStructure()
        {
            // The page tree root starts with /Count 0 and an empty /Kids array, and the catalog
            // links it under /Pages.
            PDFCosObject pdfPages = new PDFCosObject();
            pdfPages.Dictionary.AddName("/Type", "/Pages");
            pdfPages.Dictionary.AddInt("/Count", 0);
            pdfPages.Dictionary.AddItem("/Kids", new PDFArray());

            m_DocumentCatalog = new PDFCatalogObject();
            m_DocumentCatalog.Dictionary.AddName("/Type", "/Catalog");
            // The version is stored as a PDF name with a leading slash; Save strips that slash for
            // the header, so "/1.4" becomes "1.4".
            m_DocumentCatalog.Dictionary.AddName("/Version", "/1.4");
            m_DocumentCatalog.Dictionary.AddCosObject("/Pages", pdfPages);
        }

        /// <summary>
        /// Gets or sets document's information dictionary.
        /// </summary>
        internal PDFCosObject DocumentInformation
        {
            get { return m_DocumentInformation; }
            set { m_DocumentInformation = value; }
        }

        internal PDFCosObject DocumentCatalog
        {
            get { return m_DocumentCatalog; }
        }

        internal void SaveTo(PDFSaveSession destination, PDFSecurityManager securityManager, byte[] fileID)
        {
            Save(destination, securityManager, fileID);
        }

        /// <summary>
        /// The steps must run in this order: the security manager needs the ID before objects are
        /// written with it, offsets exist only after the bodies are written, and the trailer needs
        /// the xref position.
        /// </summary>
        private void Save(PDFSaveSession destination, PDFSecurityManager securityManager, byte[] fileID)
        {
            // use the given file id or generate a new one
            m_FileID = (fileID == null) ? GenerateFileID() : fileID;

            // update the security manager with the file ID
            if (securityManager != null)
            {
                securityManager.DocumentID = m_FileID;
                securityManager.ResetEncryptor((byte[])null);
            }

            // write the PDF file header
            bool bClosingTags = false;
            string pdfVersion = m_DocumentCatalog.Dictionary.GetName("/Version", "/1.4").Substring(1);
            byte[] buffer = PDFFileHeader.GetHeaderBytes(pdfVersion);
            destination.DestinationStream.Write(buffer, 0, buffer.Length);

            // write all objects and refs to objects
            long nextObjectID = Save(destination, securityManager);

            // write the cross-reference table
            Save(destination, nextObjectID);

            // write the trailer
            Save(destination.DestinationStream, nextObjectID, bClosingTags);
        }

        private long Save(PDFSaveSession destination, PDFSecurityManager securityManager)
        {
            // Object number 0 is the free head of the cross-reference table, so numbering starts
            // at 1.
            long nextRefID = 1;

            // Encrypt doc
            if (securityManager != null)
            {
                // When a manager is present, the encrypt dictionary always takes object number 1
                // and is written with a null manager, so the manager is not applied to it; the
                // other objects then start at 2.
                m_DocumentEncrypt = securityManager.BuildEncryptDictionary();
                m_DocumentEncrypt.ObjectID = 1;
                m_DocumentEncrypt.Save(destination, null, 1);
                nextRefID = 2;
            }
            else
            {
                m_DocumentEncrypt = null;
            }

            // Save document information dictionary
            if (m_DocumentInformation != null)
            {
                // In a full save the information dictionary is always written; in an incremental
                // update it is written only when marked modified.
                if (m_DocumentInformation.Modified && destination.IsIncrementalUpdate || !destination.IsIncrementalUpdate)
                {
                    // Only a full save renumbers it; an incremental update keeps its existing
                    // ObjectID. Removing it from AssignedObjects stops the loop below from writing
                    // it a second time.
                    if (!destination.IsIncrementalUpdate)
                    {
                        nextRefID = m_DocumentInformation.AssignRefID(destination, nextRefID);
                        if (destination.AssignedObjects.ContainsKey(m_DocumentInformation))
                        {
                            destination.AssignedObjects.Remove(m_DocumentInformation);
                        }
                    }
                    m_DocumentInformation.Save(destination, securityManager, m_DocumentInformation.ObjectID);
                }
            }

            // Save the document catalog.
            nextRefID = m_DocumentCatalog.AssignRefID(destination, nextRefID);

            // write the objects assigned a reference so far
            foreach (KeyValuePair<PDFCosObject, bool> objReferences in destination.AssignedObjects)
            {
                objReferences.Key.Save(destination, securityManager, objReferences.Key.ObjectID);
            }

            return nextRefID;
        }

        private void Save(PDFSaveSession destination, long nextObjectID)
        {
            long startOfFirstObject = 0;

            string xrefContent = "";
            if (!destination.IsIncrementalUpdate)
            {
                // A full save emits one subsection starting at object 0 with nextObjectID entries,
                // beginning with the free entry; for example, nextObjectID 5 gives "0 5", covering
                // objects 0 to 4.
                xrefContent = string.Format(CultureInfo.InvariantCulture, "xref\n{0} {1}\n0000000000 65535 f \n",
                    startOfFirstObject, nextObjectID);
            }
            else
            {
                // An incremental update lists only the free entry here, and the changed objects
                // follow as separate subsections below.
                xrefContent = string.Format(CultureInfo.InvariantCulture, "xref\n0 1\n0000000000 65535 f \n",
                    startOfFirstObject, nextObjectID);
            }

            // m_EndOfFile: contains the position of the xref section
            m_EndOfFile = destination.DestinationStream.Position;
            // The position is taken before the keyword is written, so it points at "xref" itself.
            byte[] buffer = ASCIIEncoding.ASCII.GetBytes(xrefContent);
            destination.DestinationStream.Write(buffer, 0, buffer.Length);

            // Entries in one subsection match object numbers only by position, so in a full save
            // the writes from here through the loop below must follow the numbering order.
            if (m_DocumentEncrypt != null)
            {
                m_DocumentEncrypt.Save(destination);
            }

            if (m_DocumentInformation != null)
            {
                if (m_DocumentInformation.Modified && destination.IsIncrementalUpdate || !destination.IsIncrementalUpdate)
                {
                    m_DocumentInformation.Save(destination);
                }
            }

            // write document catalog
            if (destination.IsIncrementalUpdate)
            {
                m_DocumentCatalog.Save(destination);
            }
            else
            {
                foreach (KeyValuePair<PDFCosObject, bool> objReferences in destination.AssignedObjects)
                {
                    // Each entry is a 10-digit zero-padded offset, then generation 00000 and the
                    // in-use marker n, ending in a space and a newline so that it is exactly 20
                    // bytes.
                    string xrefOffset = string.Format(CultureInfo.InvariantCulture, "{0:0000000000} 00000 n \n", objReferences.Key.ObjectOffset);
                    buffer = ASCIIEncoding.ASCII.GetBytes(xrefOffset.ToString());
                    destination.DestinationStream.Write(buffer, 0, buffer.Length);
                }
            }

            // write groups of xref objects not written yet
            StringBuilder sb = new StringBuilder("");
            if (destination.IsIncrementalUpdate)
            {
                // The object numbers are sorted so that consecutive numbers merge into
                // subsections; keys 3, 4, 5 and 9 give "3 3" followed by three offsets, then "9 1"
                // followed by one.
                long[] arrUnMaterialized = new long[destination.Xref.Count];
                destination.Xref.Keys.CopyTo(arrUnMaterialized, 0);
                Array.Sort<long>(arrUnMaterialized);

                long nextPosInFirstList = 0;
                long groupCount = 0;

                for (int idx = 0; idx < arrUnMaterialized.Length; idx++)
                {
                    nextPosInFirstList = arrUnMaterialized[idx];
                    groupCount = 1;
                    for (int idx2 = idx + 1; idx2 < arrUnMaterialized.Length && arrUnMaterialized[idx2] - arrUnMaterialized[idx] == 1; idx2++)
                    {
                        groupCount++;
                        // Advancing idx together with idx2 keeps each comparison between
                        // neighbours, and the outer loop resumes after the grouped run.
                        idx++;
                    }

                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}\n", nextPosInFirstList, groupCount);
                    for (int idx2 = 0; idx2 < groupCount; idx2++)
                    {
                        sb.AppendFormat(CultureInfo.InvariantCulture, "{0:0000000000} 00000 n \n", destination.Xref[nextPosInFirstList + idx2]);
                    }
                }

                buffer = ASCIIEncoding.ASCII.GetBytes(sb.ToString());
                destination.DestinationStream.Write(buffer, 0, buffer.Length);
            }

        }

        /// <summary>
        /// /Encrypt and /Info appear only when those objects exist, and the same file ID hex string
        /// fills both /ID slots.
        /// </summary>
        private void Save(Stream destination, long xrefSize, bool deleted)
        {
            string encrypt = "";
            string info = "";
            if (m_DocumentEncrypt != null)
            {
                encrypt = string.Format(CultureInfo.InvariantCulture, "/Encrypt {0} 0 R\n", m_DocumentEncrypt.ObjectID);
            }

            if (m_DocumentInformation != null)
            {
                info = string.Format(CultureInfo.InvariantCulture, "/Info {0} 0 R\n", m_DocumentInformation.ObjectID);
            }

            string id = "";
            string fileID = PDFHexString.FromBytes(m_FileID);

            string xrefStmContent = string.Format(CultureInfo.InvariantCulture,
                       "trailer\n<<\n/Size {0}\n/Root {1} 0 R\n{4}{5}{6}/ID [{3}{3}]\n>>\nstartxref\n{2}\n%%EOF",
                        xrefSize, m_DocumentCatalog.ObjectID, m_EndOfFile, fileID, encrypt, info, id);

            byte[] buffer = ASCIIEncoding.ASCII.GetBytes(xrefStmContent);
            destination.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Fills 16 bytes with System.Random values from 0 to 255, since Next excludes its upper
        /// bound.
        /// </summary>
        private byte[] GenerateFileID()
        {
            Random random = new Random();
            byte[] fileID = new byte[16];
            for (int idx = 0; idx < 16; idx++)
            {
                fileID[idx] = (byte)random.Next(256);
            }
            return fileID;
        }

        /// <summary>
        /// Holds the byte offset of the xref keyword, not of the end of the file.
        /// </summary>
        private long m_EndOfFile;
        private byte[] m_FileID;
        private PDFCosObject m_DocumentInformation;
        private PDFCosObject m_DocumentEncrypt;
        private PDFCatalogObject m_DocumentCatalog;
    }
}
