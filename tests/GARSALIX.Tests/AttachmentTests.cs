/*
 * Tests how PDFDocument writes attachments, document JavaScripts, portfolio (collection) data and
 * XMP metadata. The saved bytes are checked through PdfFile and, where a test calls for it, the
 * qpdf command-line tool. Small helpers build an attachment, flatten a catalog name tree into
 * ordered (key, value) pairs and run qpdf, failing on a nonzero exit. Most tests build a one-page
 * document, save it to a temporary file or pass it to PDFDocumentTests.Reopen, then walk trailer
 * /Root into the catalog entries they check. Portfolio schema, sort, attribute and folder classes
 * are also tested directly, without saving.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Portfolios;
using Xunit;

namespace GARSALIX.Tests
{
    public class AttachmentTests
    {
        /// <summary>
        /// Builds an attachment with only its file name and bytes set; callers add description,
        /// dates, folder or attributes themselves.
        /// </summary>
        private static PDFDocumentAttachment Attachment(string fileName, byte[] data)
        {
            PDFDocumentAttachment attachment = new PDFDocumentAttachment();
            attachment.FileName = fileName;
            attachment.Data = data;
            return attachment;
        }

        /// <summary>The (key, value) pairs of a catalog /Names tree.</summary>
        private static List<KeyValuePair<string, object>> NameTree(PdfFile pdf, string tree)
        {
            // Walks trailer /Root to the catalog's /Names dictionary, then to the named tree. Only
            // the tree node's own /Names array is read, so a tree split into /Kids nodes would not
            // be seen here.
            Dictionary<string, object> names = pdf.Dict(pdf.Dict(pdf.Trailer["/Root"])["/Names"]);
            List<object> pairs = (List<object>)pdf.Dict(names[tree])["/Names"];
            List<KeyValuePair<string, object>> result = new List<KeyValuePair<string, object>>();
            // The array alternates key and value: with six entries the loop takes pairs (0,1),
            // (2,3), (4,5). Keys go through PdfFile.Text, and values are left as read, often
            // references for pdf.Dict or pdf.Resolve.
            for (int i = 0; i < pairs.Count; i += 2)
                result.Add(new KeyValuePair<string, object>(PdfFile.Text(pairs[i]), pairs[i + 1]));
            return result;
        }

        private static byte[] Qpdf(params string[] arguments)
        {
            // Each argument is wrapped in double quotes so that paths and attachment names with
            // spaces or non-ASCII characters reach qpdf as one argument.
            ProcessStartInfo start = new ProcessStartInfo("qpdf", string.Join(" ", arguments.Select(a => "\"" + a + "\"")));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process qpdf = Process.Start(start))
            {
                MemoryStream output = new MemoryStream();
                // Standard output is drained before WaitForExit, because waiting first could block
                // once qpdf fills the pipe buffer with a large attachment.
                qpdf.StandardOutput.BaseStream.CopyTo(output);
                qpdf.WaitForExit();
                // A nonzero exit code fails the calling test here, so callers only get output from
                // a run that qpdf reported as successful.
                Assert.Equal(0, qpdf.ExitCode);
                return output.ToArray();
            }
        }

        [Fact]
        public void AttachedFilesAreEmbeddedWithTheirFileSpecificationAndComeBackByteForByte()
        {
            // The cast wraps modulo 256: i = 37 gives 259 and so byte 3. Because 7 is odd, each
            // block of 256 values of i covers every byte value, so the 512 bytes hold each value
            // twice.
            byte[] binary = Enumerable.Range(0, 512).Select(i => (byte)(i * 7)).ToArray();
            PDFDocument document = new PDFDocument();
            document.AddPage();
            PDFDocumentAttachment ledger = Attachment("ledger.csv", Encoding.UTF8.GetBytes("date,amount\n2024-05-02,12000\n"));
            ledger.Description = "Month ledger";
            ledger.CreationDate = new DateTime(2024, 5, 2, 9, 0, 0);
            document.Attachments.Add(ledger);
            // A non-ASCII file name checks that the name survives both the /UF entry and qpdf's
            // lookup by name.
            document.Attachments.Add(Attachment("영수증.bin", binary));
            // The path is unique, and the finally block deletes the file whatever the assertions
            // do.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            document.Save(path);
            try
            {
                PdfFile pdf = new PdfFile(File.ReadAllBytes(path));
                List<KeyValuePair<string, object>> files = NameTree(pdf, "/EmbeddedFiles");
                // Keys come back in the order the tree stores them; these two already sort this
                // way by character code.
                Assert.Equal(new[] { "ledger.csv", "영수증.bin" }, files.Select(f => f.Key));
                Dictionary<string, object> spec = pdf.Dict(files[0].Value);
                Assert.Equal("/Filespec", spec["/Type"].ToString());
                Assert.Equal("ledger.csv", PdfFile.Text(spec["/F"]));
                Assert.Equal("ledger.csv", PdfFile.Text(spec["/UF"]));
                Assert.Equal("Month ledger", PdfFile.Text(spec["/Desc"]));
                // The /EF dictionary sits inline in the file specification, so only its /F entry
                // needs resolving to reach the stream.
                PdfFile.Stream embedded = (PdfFile.Stream)pdf.Resolve(((Dictionary<string, object>)spec["/EF"])["/F"]);
                Assert.Equal("/EmbeddedFile", embedded.Dictionary["/Type"].ToString());
                Assert.Equal("/FlateDecode", embedded.Dictionary["/Filter"].ToString());
                Dictionary<string, object> parameters = (Dictionary<string, object>)embedded.Dictionary["/Params"];
                // Numbers are read back as double, so the byte length is cast before the
                // comparison.
                Assert.Equal((double)ledger.Data.Length, parameters["/Size"]);
                // Only the D: prefix built from the creation time set above is checked, which
                // leaves any offset suffix unchecked.
                Assert.StartsWith("D:20240502090000", PdfFile.Text(parameters["/CreationDate"]));
                // The stream holds FlateDecode data, so it is inflated before it is compared with
                // the original bytes.
                Assert.Equal(ledger.Data, PdfFile.Inflate(embedded.Data));
                Assert.Equal("영수증.bin", PdfFile.Text(pdf.Dict(files[1].Value)["/UF"]));

                // qpdf must find each attachment by its name and print its bytes unchanged, which
                // checks the file against a separate reader.
                Assert.Equal(ledger.Data, Qpdf("--show-attachment=ledger.csv", path));
                Assert.Equal(binary, Qpdf("--show-attachment=영수증.bin", path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void NameTreeKeysAreSortedByCharacterCodeWhateverOrderTheyWereAddedIn()
        {
            PDFDocument document = new PDFDocument();
            document.AddPage();
            // Names are added unsorted, mixing upper and lower case with a Korean name.
            foreach (string name in new[] { "가.txt", "b.txt", "B.txt", "a.txt" })
                document.Attachments.Add(Attachment(name, new byte[] { 1 }));

            List<KeyValuePair<string, object>> files = NameTree(PDFDocumentTests.Reopen(document), "/EmbeddedFiles");
            // The expected order is ordinal: 'B' (0x42) before 'a' (0x61) before 'b' (0x62), and
            // the Korean syllable, far above ASCII, last. A case-insensitive or culture-aware sort
            // would order them differently.
            Assert.Equal(new[] { "B.txt", "a.txt", "b.txt", "가.txt" }, files.Select(f => f.Key));
        }

        [Fact]
        public void DocumentScriptsAreJavaScriptActionsInASortedNameTreeAndUnnamedOnesGetTheirIndex()
        {
            PDFDocument document = new PDFDocument();
            document.AddPage();
            // The third script has no name; concatenating null on the next lines gives it an empty
            // quoted argument.
            foreach (string name in new[] { "b", "B", null })
            {
                PDFJavaScript script = new PDFJavaScript();
                script.Name = name;
                script.Script = "app.alert('" + name + "');";
                document.JavaScripts.Add(script);
            }

            PdfFile pdf = PDFDocumentTests.Reopen(document);
            List<KeyValuePair<string, object>> scripts = NameTree(pdf, "/JavaScript");
            // The unnamed script was third, index 2, and is keyed by that index padded to six
            // digits. '0' sorts below 'B', so it comes first, and scripts[1] is the one named B.
            Assert.Equal(new[] { "000002", "B", "b" }, scripts.Select(s => s.Key));
            Dictionary<string, object> action = pdf.Dict(scripts[1].Value);
            Assert.Equal("/JavaScript", action["/S"].ToString());
            Assert.Equal("app.alert('B');", PdfFile.Text(action["/JS"]));
        }

        [Fact]
        public void ACatalogThatHoldsTheNameTreesGivesBackTheirFilesAndScripts()
        {
            PDFDocument saved = new PDFDocument();
            saved.AddPage();
            saved.Attachments.Add(Attachment("ledger.csv", new byte[] { 1, 2, 3 }));
            PDFJavaScript script = new PDFJavaScript();
            script.Name = "init";
            script.Script = "app.alert('init');";
            saved.JavaScripts.Add(script);
            // The result is discarded; the next lines read /Names from saved's own catalog after
            // this call.
            PDFDocumentTests.Reopen(saved);

            // the trees as a read file's catalog holds them, parsed as the document's start does
            PDFDocument loaded = new PDFDocument();
            // Copies saved's catalog /Names dictionary into an empty document's catalog. This must
            // happen before the parse methods run, since they read from that catalog.
            loaded.File.Parser.DocumentCatalog.Dictionary.SetDictionary("/Names", saved.File.Parser.DocumentCatalog.Dictionary.GetValue("/Names", (PDFDictionary)null));
            // The private parse methods are invoked by name through reflection. Renaming them, or
            // making them take arguments, breaks this test at run time rather than at compile
            // time.
            foreach (string parse in new[] { "parseAttachments", "parseJavaScripts" })
                typeof(PDFDocument).GetMethod(parse, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(loaded, null);

            Assert.Equal("ledger.csv", loaded.Attachments.Single().FileName);
            Assert.Equal(new byte[] { 1, 2, 3 }, loaded.Attachments[0].Data);
            Assert.Equal("app.alert('init');", loaded.JavaScripts.Single(s => s.Name == "init").Script);
            loaded.Dispose();
        }
        [Fact]
        public void PortfolioCarriesViewSchemaSortFoldersAndStartupDocumentAndPassesQpdfCheck()
        {
            PDFDocument document = new PDFDocument();
            document.AddPage();
            // Portfolio entries belong to PDF 1.7, so the version is raised before saving.
            document.PDFVersion = PDFVersion.Version17;
            PDFPortfolioInformation portfolio = new PDFPortfolioInformation();
            portfolio.ViewMode = PDFPortfolioViewMode.Tile;
            portfolio.Schema = new PDFPortfolioSchema();
            portfolio.Schema["금액"] = new PDFPortfolioSchemaField();
            portfolio.Schema["금액"].Type = PDFPortfolioSchemaFieldType.Number;
            portfolio.Schema["금액"].Name = "Amount";
            portfolio.SortInformation = new PDFPortfolioSortInformation();
            portfolio.SortInformation.SortFields = new[] { "금액" };
            portfolio.SortInformation.Ascending = new[] { false };
            // The saved folders carry IDs in pre-order, as the /Folders checks below expect: root
            // 0, first 1, second 2.
            portfolio.RootFolder = new PDFPortfolioFolder("root");
            PDFPortfolioFolder first = new PDFPortfolioFolder("first"), second = new PDFPortfolioFolder("second");
            portfolio.RootFolder.Folders.Add(first);
            portfolio.RootFolder.Folders.Add(second);
            document.PortfolioInformation = portfolio;
            PDFDocumentAttachment top = Attachment("top.txt", new byte[] { 1 });
            PDFDocumentAttachment inner = Attachment("inner.txt", new byte[] { 2 });
            // Putting the file in folder second gives its tree key the <2> prefix checked below, 2
            // being that folder's ID.
            inner.Folder = second;
            inner.PortfolioAttributes = new PDFPortfolioAttributes();
            inner.PortfolioAttributes["금액"] = new PDFNumber(500);
            document.Attachments.Add(top);
            document.Attachments.Add(inner);
            // The startup document is one of the added attachments, and it is written as the
            // collection's /D entry under its tree key.
            portfolio.StartupDocument = inner;
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            document.Save(path);
            try
            {
                // qpdf --check prints this phrase when it finds no syntax or stream encoding
                // errors.
                Assert.Contains("No syntax or stream encoding errors", Encoding.UTF8.GetString(Qpdf("--check", path)));
                PdfFile pdf = new PdfFile(File.ReadAllBytes(path));
                Dictionary<string, object> collection = (Dictionary<string, object>)pdf.Dict(pdf.Trailer["/Root"])["/Collection"];
                // Tile view is written as the name /T.
                Assert.Equal("/T", collection["/View"].ToString());
                Assert.Equal("<2>inner.txt", PdfFile.Text(collection["/D"]));
                // '<' (0x3C) sorts below 't' (0x74), so the prefixed inner file comes first, and
                // index 0 below is inner.txt.
                Assert.Equal(new[] { "<2>inner.txt", "top.txt" }, NameTree(pdf, "/EmbeddedFiles").Select(f => f.Key));

                // This is the schema key as a PDF name with each non-ASCII byte hex-escaped. The
                // schema, sort and item dictionaries must all use this same form.
                string key = "/#EA#B8#88#EC#95#A1";
                Dictionary<string, object> field = (Dictionary<string, object>)((Dictionary<string, object>)collection["/Schema"])[key];
                Assert.Equal("/N", field["/Subtype"].ToString());
                Dictionary<string, object> sort = (Dictionary<string, object>)collection["/Sort"];
                Assert.Equal(key, ((List<object>)sort["/S"])[0].ToString());
                // Ascending set to { false } is written as boolean false in /A.
                Assert.Equal(false, ((List<object>)sort["/A"])[0]);
                Dictionary<string, object> item = (Dictionary<string, object>)pdf.Dict(NameTree(pdf, "/EmbeddedFiles")[0].Value)["/CI"];
                // The attribute number 500 comes back as the double 500.0 under the escaped key in
                // the file's /CI dictionary.
                Assert.Equal(500.0, item[key]);

                // The folder tree is walked by links: /Child from root to its first subfolder,
                // then /Next to the sibling. second has no /Next, which ends the chain.
                Dictionary<string, object> root = pdf.Dict(collection["/Folders"]);
                Dictionary<string, object> child = pdf.Dict(root["/Child"]);
                Dictionary<string, object> next = pdf.Dict(child["/Next"]);
                Assert.Equal(new object[] { "root", 0.0, "first", 1.0, "second", 2.0 },
                    new object[] { PdfFile.Text(root["/Name"]), root["/ID"], PdfFile.Text(child["/Name"]), child["/ID"], PdfFile.Text(next["/Name"]), next["/ID"] });
                Assert.Equal("/Folder", next["/Type"].ToString());
                Assert.False(next.ContainsKey("/Next"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void SchemaFieldTypesMapToTheirSubtypesAndNoTypeOrUnknownIsRefused()
        {
            PDFPortfolioSchemaField field = new PDFPortfolioSchemaField();
            // A new field has no type until one is set.
            Assert.Equal(PDFPortfolioSchemaFieldType.NoType, field.Type);
            string[] subtypes = { "/S", "/D", "/N", "/F", "/Desc", "/ModDate", "/CreationDate", "/Size" };
            // The subtypes array is indexed by enum value, so the loop checks that values 0 to 7
            // map to these names in this order and read back unchanged.
            for (int i = 0; i < subtypes.Length; i++)
            {
                field.Type = (PDFPortfolioSchemaFieldType)i;
                Assert.Equal(subtypes[i], field.Dictionary["/Subtype"].ToString());
                Assert.Equal((PDFPortfolioSchemaFieldType)i, field.Type);
            }
            // Writing an unlisted subtype straight into the dictionary makes the getter report
            // Unknown instead of throwing.
            field.Dictionary["/Subtype"] = new PDFName("/X");
            Assert.Equal(PDFPortfolioSchemaFieldType.Unknown, field.Type);
            // Neither NoType nor Unknown can be assigned. An empty name is refused with
            // ArgumentNullException, and a schema refuses the key Type with ArgumentException.
            Assert.Throws<ArgumentOutOfRangeException>(() => field.Type = PDFPortfolioSchemaFieldType.NoType);
            Assert.Throws<ArgumentOutOfRangeException>(() => field.Type = PDFPortfolioSchemaFieldType.Unknown);
            Assert.Throws<ArgumentNullException>(() => field.Name = "");
            Assert.Throws<ArgumentException>(() => new PDFPortfolioSchema()["Type"] = field);
        }

        [Fact]
        public void KeysOfSchemaSortAndAttributesAreEscapedNamesThatDecodeBack()
        {
            PDFPortfolioSchema schema = new PDFPortfolioSchema();
            // The key mixes Korean letters, a space and '#', all of which must be escaped in a PDF
            // name.
            schema["회사 이름#1"] = new PDFPortfolioSchemaField();
            PDFPortfolioAttributes attributes = new PDFPortfolioAttributes();
            attributes["회사 이름#1"] = new PDFString("가나");
            PDFPortfolioSortInformation sort = new PDFPortfolioSortInformation();
            sort.SortFields = new[] { "회사 이름#1" };

            Assert.Equal(new[] { "회사 이름#1" }, schema.FieldKeys);
            Assert.Equal(new[] { "회사 이름#1" }, attributes.AttributeKeys);
            Assert.Equal(new[] { "회사 이름#1" }, sort.SortFields);
            Assert.NotNull(schema["회사 이름#1"]);
            // Under PDF name syntax the space is written #20 and the '#' as #23, so '#1' becomes
            // #231; the Korean letters become hex-escaped bytes. The /Type entry is skipped
            // because it is not an attribute.
            Assert.Equal("/#ED#9A#8C#EC#82#AC#20#EC#9D#B4#EB#A6#84#231", attributes.Dictionary.Keys.First(k => k != "/Type"));
            // Setting a key to null removes it rather than storing a null.
            attributes["회사 이름#1"] = null;
            Assert.Empty(attributes.AttributeKeys);
        }

        [Fact]
        public void FoldersKeepTheirChildAndNextLinksInListOrderAndAreNumberedInPreOrder()
        {
            PDFPortfolioFolder root = new PDFPortfolioFolder("root");
            PDFPortfolioFolder a = new PDFPortfolioFolder("a"), b = new PDFPortfolioFolder("b"), c = new PDFPortfolioFolder("c");
            root.Folders.Add(a);
            root.Folders.Add(b);
            // Inserting at index 1 puts c between a and b. The /Child and /Next links must follow
            // the list, giving a,c,b.
            root.Folders.Insert(1, c);
            a.Folders.Add(new PDFPortfolioFolder("a1"));
            Func<PDFPortfolioFolder, string> chain = folder =>
            {
                List<string> names = new List<string>();
                // Follows /Child to the first subfolder, then /Next from each folder to the next,
                // collecting /Name values until a missing link ends the chain.
                for (PDFCosObject o = folder.Dictionary.GetObject("/Child", null); o != null; o = o.Dictionary.GetObject("/Next", null))
                    names.Add(o.Dictionary.GetString("/Name", ""));
                return string.Join(",", names);
            };
            Assert.Equal("a,c,b", chain(root));
            Assert.Same(root, c.Parent);

            // Removing a folder unlinks it in both directions: its Parent is cleared and the
            // /Parent entry is dropped from its dictionary.
            root.Folders.RemoveAt(0);
            Assert.Equal("c,b", chain(root));
            Assert.Null(a.Parent);
            Assert.False(a.Dictionary.Contains("/Parent"));
            // Index 2 is the end of the two-item list, so a now follows b and keeps its own child
            // a1.
            root.Folders.Insert(2, a);
            int id = 0;
            // IDs are handed out in pre-order starting from id: root 0, then c 1, b 2, a 3 and a's
            // child a1 4, so GetMaxID gives 4.
            root.SetFolderID(ref id);
            Assert.Equal("0 1 2 3 4", string.Join(" ", new[] { root, c, b, a, a.Folders[0] }.Select(f => f.ID)));
            Assert.Equal(4, root.GetMaxID());
            Assert.Throws<ArgumentNullException>(() => root.Folders.Add(null));
        }

        [Fact]
        public void MetadataRepeatsTheInformationWithTheSameDatesInXmpForm()
        {
            PDFDocument document = new PDFDocument();
            document.AddPage();
            document.DocumentInformation = new PDFDocumentInformation();
            // The ampersand and angle brackets check XML escaping in the XMP packet, and the
            // Korean text checks its encoding.
            document.DocumentInformation.Title = "R&D <보고서>";
            document.DocumentInformation.Author = "회계팀";
            document.DocumentInformation.CreationDate = new DateTime(2024, 3, 5, 14, 30, 0);
            document.DocumentInformation.ModifiedDate = new DateTime(2024, 3, 6, 8, 5, 9);
            // A bare PDFXMPMetadata is set; the title, author and dates checked below come from
            // DocumentInformation.
            document.Metadata = new PDFXMPMetadata();

            PdfFile pdf = PDFDocumentTests.Reopen(document);
            PdfFile.Stream stream = (PdfFile.Stream)pdf.Resolve(pdf.Dict(pdf.Trailer["/Root"])["/Metadata"]);
            Assert.Equal("/Metadata", stream.Dictionary["/Type"].ToString());
            Assert.Equal("/XML", stream.Dictionary["/Subtype"].ToString());
            XmlDocument xmp = new XmlDocument();
            // The stream data is decoded as UTF-8 without inflating, so this expects the metadata
            // stream to be written uncompressed.
            xmp.LoadXml(Encoding.UTF8.GetString(stream.Data));
            XmlNamespaceManager ns = new XmlNamespaceManager(xmp.NameTable);
            ns.AddNamespace("dc", "http://purl.org/dc/elements/1.1/");
            ns.AddNamespace("xmp", "http://ns.adobe.com/xap/1.0/");
            Assert.Equal("R&D <보고서>", xmp.SelectSingleNode("//dc:title", ns).InnerText);
            Assert.Equal("회계팀", xmp.SelectSingleNode("//dc:creator", ns).InnerText);

            Dictionary<string, object> info = pdf.Dict(pdf.Trailer["/Info"]);
            foreach (string[] pair in new[] { new[] { "/CreationDate", "CreateDate" }, new[] { "/ModDate", "ModifyDate" } })
            {
                // D:YYYYMMDDHHmmSS+HH'mm' and YYYY-MM-DDTHH:mm:SS+HH:mm name the same time and offset.
                string pdfDate = PdfFile.Text(info[pair[0]]);
                // Rebuilds the PDF date in a form ParseExact accepts. From
                // D:YYYYMMDDHHmmSS+HH'mm', Substring(2, 17) takes the digits, the sign and the
                // offset hours, and Substring(20, 2) takes the offset minutes after the
                // apostrophe, so +09'00' becomes +09:00. A date ending in Z, with no offset, would
                // not fit this layout.
                DateTimeOffset expected = DateTimeOffset.ParseExact(pdfDate.Substring(2, 17) + ":" + pdfDate.Substring(20, 2), "yyyyMMddHHmmsszzz", CultureInfo.InvariantCulture);
                DateTimeOffset actual = DateTimeOffset.Parse(xmp.SelectSingleNode("//xmp:" + pair[1], ns).InnerText, CultureInfo.InvariantCulture);
                Assert.Equal(expected, actual);
                // DateTimeOffset equality compares instants only, so the offsets are also checked
                // on their own.
                Assert.Equal(expected.Offset, actual.Offset);
            }
            // The XMP create date must keep the wall-clock time that was given, not a converted
            // one.
            Assert.StartsWith("2024-03-05T14:30:00", xmp.SelectSingleNode("//xmp:CreateDate", ns).InnerText);
        }
    }
}
