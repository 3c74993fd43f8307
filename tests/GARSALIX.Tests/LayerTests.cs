/*
 * Checks PDFLayer: layers added to a page canvas are saved as optional content groups under the
 * catalog's /OCProperties, their drawing is wrapped in marked content, hidden layers do not
 * render, and the name, lock state and coordinates follow the page. Content joins the first page's
 * content streams into one text, so the operator sequence can be scanned with regular expressions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Graphics;
using Xunit;

namespace GARSALIX.Tests
{
    public class LayerTests
    {
        private static readonly PDFBrush Blue = new PDFBrush(new PDFRgbColor(0, 0, 255));
        private static readonly PDFBrush Red = new PDFBrush(new PDFRgbColor(255, 0, 0));

        /// <summary>
        /// Turns a PDF array of indirect references into their object numbers; the cast fails if
        /// any element is a direct object.
        /// </summary>
        private static List<int> References(object array)
        {
            return ((List<object>)array).Select(r => ((PdfFile.Ref)r).Number).ToList();
        }

        [Fact]
        public void LayersAreSavedAsOptionalContentAndOnlyVisibleOnesShow()
        {
            PDFDocument document = new PDFDocument();
            document.PageSize = PDFPageSize.A4;
            PDFPage page = document.AddPage();
            page.Canvas.DrawRectangle(null, Red, 300, 300, 50, 50, 0);
            // The hidden layer is made invisible before anything is drawn on it.
            PDFLayer shown = new PDFLayer("Shown"), hidden = new PDFLayer("Hidden") { Visible = false };
            page.Canvas.Layers.Add(shown);
            page.Canvas.Layers.Add(hidden);
            shown.Canvas.DrawRectangle(null, Blue, 100, 100, 50, 50, 0);
            hidden.Canvas.DrawRectangle(null, Blue, 200, 100, 50, 50, 0);

            PdfFile pdf = PDFDocumentTests.Reopen(document);
            Dictionary<string, object> catalog = pdf.Dict(pdf.Trailer["/Root"]);
            Dictionary<string, object> properties = pdf.Dict(catalog["/OCProperties"]);
            List<int> groups = References(properties["/OCGs"]);
            Assert.Equal(2, groups.Count);
            // Group order follows the order of Layers.Add, so the first group is "Shown".
            Assert.Equal("Shown", PdfFile.Text(pdf.Dict(((List<object>)properties["/OCGs"])[0])["/Name"]));
            Dictionary<string, object> view = pdf.Dict(properties["/D"]);
            // Visible groups are listed in /ON and hidden ones in /OFF, each by reference to the
            // group object.
            Assert.Equal(new[] { groups[0] }, References(view["/ON"]));
            Assert.Equal(new[] { groups[1] }, References(view["/OFF"]));
            Assert.Equal(groups, References(view["/Order"]));
            // No layer is locked here, yet an empty /Locked array is still written.
            Assert.Empty((List<object>)view["/Locked"]);

            // the page's content names each group in /Properties and marks its drawing with it,
            // every q closed and every BDC ended
            Dictionary<string, object> pageDictionary = DrawingTests.Page(pdf, 0);
            Dictionary<string, object> names = pdf.Dict(pdf.Dict(pageDictionary["/Resources"])["/Properties"]);
            StringBuilder content = Content(pdf);
            // Captures the resource name that follows /OC in each BDC; the next line maps these
            // names through /Properties to object numbers, which must equal the groups in order,
            // one marked section per layer.
            List<string> marked = Regex.Matches(content.ToString(), @"/OC (/\S+) BDC").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(groups, marked.Select(name => ((PdfFile.Ref)names[name]).Number).ToList());
            int depth = 0, open = 0;
            // The lookbehind and lookahead only match stand-alone operators, not names such as /Q
            // or longer words; q/Q track graphics-state nesting and BDC/EMC track marked content,
            // neither may go negative midway, and both must end at zero.
            foreach (Match m in Regex.Matches(content.ToString(), @"(?<![\w/])(q|Q|BDC|EMC)(?!\w)"))
            {
                depth += m.Value == "q" ? 1 : m.Value == "Q" ? -1 : 0;
                open += m.Value == "BDC" ? 1 : m.Value == "EMC" ? -1 : 0;
                Assert.True(depth >= 0 && open >= 0);
            }
            Assert.Equal(0, depth);
            Assert.Equal(0, open);

            Func<int, int, int[]> pixel = DrawingTests.Render(document);
            // The shown layer's rectangle renders blue at its centre, the hidden layer's area
            // stays white, and the page's own red rectangle is unaffected.
            Assert.Equal(new[] { 0, 0, 255 }, pixel(125, 125));
            Assert.Equal(new[] { 255, 255, 255 }, pixel(225, 125));
            Assert.Equal(new[] { 255, 0, 0 }, pixel(325, 325));

            // saved once more, the page still draws each layer once
            Assert.Equal(2, Regex.Matches(Content(PDFDocumentTests.Reopen(document)).ToString(), @"/OC (/\S+) BDC").Count);
        }

        /// <summary>The first page's content streams of a saved file, decoded and joined.</summary>
        private static StringBuilder Content(PdfFile pdf)
        {
            StringBuilder content = new StringBuilder();
            foreach (object part in (List<object>)DrawingTests.Page(pdf, 0)["/Contents"])
            {
                PdfFile.Stream stream = (PdfFile.Stream)pdf.Resolve(part);
                // Only filtered streams are inflated; streams without /Filter are read as they
                // are.
                byte[] data = stream.Dictionary.ContainsKey("/Filter") ? PdfFile.Inflate(stream.Data) : stream.Data;
                content.Append(Encoding.ASCII.GetString(data)).Append('\n');
            }
            return content;
        }

        [Fact]
        public void LayerDrawsInThePagesCoordinatesAndKeepsItsProperties()
        {
            PDFDocument document = new PDFDocument();
            document.PageSize = PDFPageSize.A4;
            PDFPage page = document.AddPage();
            // The crop box and the 90-degree rotation are set before drawing, so the layer must
            // map coordinates through both.
            page.CropBox = new PDFRectangle(50, 50, 545, 792);
            page.Rotation = PDFRotationMode.Rotate90Degrees;
            PDFLayer layer = new PDFLayer("Grid");
            page.Canvas.Layers.Add(layer);
            // Renaming and locking after the layer was added to the canvas must still be reflected
            // when reading the properties back.
            layer.Name = "Raster";
            layer.Locked = true;
            Assert.Equal("Raster", layer.Name);
            Assert.True(layer.Visible);
            Assert.True(layer.Locked);
            // drawn after the page was turned and cropped: top-left coordinates of the page as shown
            layer.Canvas.DrawRectangle(null, Blue, 100, 100, 40, 40, 0);
            page.Canvas.DrawRectangle(null, Red, 200, 100, 40, 40, 0);

            Func<int, int, int[]> pixel = DrawingTests.Render(document);
            // 120,120 is the centre of the blue square (100 to 140) and 220,120 the centre of the
            // red one; 160 lies in the gap between them and stays white.
            Assert.Equal(new[] { 0, 0, 255 }, pixel(120, 120));
            Assert.Equal(new[] { 255, 0, 0 }, pixel(220, 120));
            Assert.Equal(new[] { 255, 255, 255 }, pixel(160, 120));

            PdfFile pdf = PDFDocumentTests.Reopen(document);
            Dictionary<string, object> view = pdf.Dict(pdf.Dict(pdf.Dict(pdf.Trailer["/Root"])["/OCProperties"])["/D"]);
            // Locking the one layer puts exactly one group reference into /Locked.
            Assert.Single((List<object>)view["/Locked"]);
        }
    }
}
