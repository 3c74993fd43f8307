/*
 * Tests the annotation support through SquareAnnotation, a minimal subclass of PDFAnnotation that
 * only sets its subtype. Tests build a document, place annotations on an A4 page, and then check
 * either the dictionary the annotation writes or the saved file reopened as a PdfFile and rendered
 * to pixels. They cover what is written on save, how rectangles map through page rotation and an
 * offset media box, where each trigger action is stored, round-tripping of dates, flags and
 * contents, and when the standard appearance is rebuilt or kept.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Actions;
using GARSALIX.Components.PDF4NET.Annotations;
using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Graphics;
using GARSALIX.Components.PDF4NET.Graphics.Fonts;
using Xunit;

namespace GARSALIX.Tests
{
    public class AnnotationTests
    {
        /// <summary>PDFAnnotation is the base a caller derives each kind of annotation from.</summary>
        private class SquareAnnotation : PDFAnnotation
        {
            public SquareAnnotation()
            {
                // The base class does not set /Subtype, so the subclass writes the subtype that
                // the saved-file check expects.
                Dictionary["/Subtype"] = new PDFName("/Square");
            }

            /// <summary>Wraps an annotation dictionary as one read from a file.</summary>
            public SquareAnnotation(PDFCosObject rawAnnotation)
                : base(rawAnnotation)
            {
            }
        }

        /// <summary>
        /// Reads the page dictionary of the reopened file; a page without /Annots yields an empty
        /// list, so callers can count or check emptiness without a key test.
        /// </summary>
        private static List<object> Annots(PdfFile pdf, int page)
        {
            Dictionary<string, object> pageDictionary = DrawingTests.Page(pdf, page);
            return pageDictionary.ContainsKey("/Annots") ? (List<object>)pageDictionary["/Annots"] : new List<object>();
        }

        private static double[] Numbers(object array)
        {
            // Each array entry is cast to double, so the assertions compare numbers whether the
            // file wrote them with or without a fraction.
            return ((List<object>)array).Select(n => (double)n).ToArray();
        }

        [Fact]
        public void AnnotationIsSavedOnItsPageWithItsDictionaryAndDrawnAppearance()
        {
            PDFDocument document = new PDFDocument();
            PDFPage page = DrawingTests.A4Page(document);
            SquareAnnotation square = new SquareAnnotation();
            page.Annotations.Add(square);
            square.Rectangle = new RectangleF(100, 100, 200, 50);
            square.Contents = "메모: a note";
            square.Flags = PDFAnnotationFlags.Print | PDFAnnotationFlags.NoZoom;
            square.Color = new PDFRgbColor(255, 0, 0);
            square.Appearance.Canvas.DrawRectangle(null, new PDFBrush(new PDFRgbColor(0, 0, 255)), 10, 10, 100, 30, 0);
            square.Appearance.Canvas.DrawText("메모", new TrueTypeFont("/usr/share/fonts/truetype/nanum/NanumGothic.ttf", 12, true, true),
                null, new PDFBrush(new PDFRgbColor(0, 0, 0)), 120, 20, 0, PDFTextAlign.TopLeft);

            PdfFile pdf = PDFDocumentTests.Reopen(document);
            Dictionary<string, object> saved = pdf.Dict(Annots(pdf, 0).Single());
            Assert.Equal("/Annot", saved["/Type"].ToString());
            Assert.Equal("/Square", saved["/Subtype"].ToString());
            // The rectangle is given from the top left of the page and saved from the bottom left.
            // With a page height of 842, y 100 and height 50 become 842 − 150 = 692 and 842 − 100
            // = 742, while x runs 100 to 300.
            Assert.Equal(new double[] { 100, 692, 300, 742 }, Numbers(saved["/Rect"]));
            Assert.Equal("메모: a note", PdfFile.Text(saved["/Contents"]));
            // The value is 12 because, under the PDF flag bits, Print is 4 and NoZoom is 8.
            Assert.Equal(12.0, saved["/F"]);
            // The colour channels 0–255 are written as fractions: 255, 0, 0 becomes 1, 0, 0.
            Assert.Equal(new double[] { 1, 0, 0 }, Numbers(saved["/C"]));
            Assert.StartsWith("D:", PdfFile.Text(saved["/M"]));
            Assert.StartsWith("D:", PdfFile.Text(saved["/CreationDate"]));
            // /NM is filled in on save with a 36-character name, even though the test never sets
            // one.
            Assert.Equal(36, PdfFile.Text(saved["/NM"]).Length);

            PdfFile.Stream appearance = (PdfFile.Stream)pdf.Resolve(pdf.Dict(saved["/AP"])["/N"]);
            Assert.Equal("/Form", appearance.Dictionary["/Subtype"].ToString());
            // The appearance form's box starts at 0,0 and has the annotation's size, 200 by 50,
            // not its page position.
            Assert.Equal(new double[] { 0, 0, 200, 50 }, Numbers(appearance.Dictionary["/BBox"]));
            Assert.Equal("/FlateDecode", appearance.Dictionary["/Filter"].ToString());
            // a TrueType font drawn in the appearance is embedded as on a page
            Dictionary<string, object> font = pdf.Dict(pdf.Dict(pdf.Dict(appearance.Dictionary["/Resources"])["/Font"]).Values.Single());
            // None of these library-internal keys may reach the saved font dictionary.
            Assert.False(font.ContainsKey("/Src") || font.ContainsKey("/ResName") || font.ContainsKey("/PDF4NET:TTP"));
            Dictionary<string, object> descendant = pdf.Dict(((List<object>)font["/DescendantFonts"]).Single());
            Assert.True(pdf.Dict(descendant["/FontDescriptor"]).ContainsKey("/FontFile2"));

            // the appearance is drawn in the annotation's box: the red outline of the standard
            // appearance, the blue box drawn on its canvas
            Func<int, int, int[]> pixel = DrawingTests.Render(document);
            // The point (100,125) lies on the left edge of the 100..300 by 100..150 box, where the
            // red outline is drawn. Point (150,125) falls in the blue box, drawn at 10..110 by
            // 10..40 within the annotation and so at 110..210 by 110..140 on the page.
            Assert.Equal(new[] { 255, 0, 0 }, pixel(100, 125));
            Assert.Equal(new[] { 0, 0, 255 }, pixel(150, 125));
            // The point (250,145) is inside the annotation but outside the blue box, so the
            // standard appearance must leave it unfilled. The point (95,125) lies just left of the
            // annotation.
            Assert.Equal(new[] { 255, 255, 255 }, pixel(250, 145));
            Assert.Equal(new[] { 255, 255, 255 }, pixel(95, 125));
        }

        [Fact]
        public void RectanglesFollowThePageRotationBothWays()
        {
            PDFDocument document = new PDFDocument();
            PDFPage page = DrawingTests.A4Page(document);
            page.Rotation = PDFRotationMode.Rotate90Degrees;
            SquareAnnotation square = new SquareAnnotation();
            page.Annotations.Add(square);
            // a page turned 90 degrees: display x runs up the PDF y axis, display y along PDF x
            square.Rectangle = new RectangleF(100, 50, 200, 40);
            // With the page turned 90 degrees, display y 50..90 becomes PDF x 50..90 and display x
            // 100..300 becomes PDF y 100..300, giving the saved order x1, y1, x2, y2.
            Assert.Equal(new double[] { 50, 100, 90, 300 }, square.Dictionary.Array("/Rect").ToArray());
            Assert.Equal(new RectangleF(100, 50, 200, 40), square.Rectangle);
            Assert.Equal(PDFRotationMode.Rotate90Degrees, square.Rotation);
            // the standard appearance is drawn on in the coordinates of the page as shown
            square.Color = new PDFRgbColor(0, 0, 0);
            square.Appearance.Canvas.DrawRectangle(null, new PDFBrush(new PDFRgbColor(0, 0, 255)), 150, 10, 40, 20, 0);
            Func<int, int, int[]> pixel = DrawingTests.Render(document);
            // The blue box drawn at 150,10 with size 40 by 20, offset by the annotation at 100,50,
            // covers 250..290 by 60..80, so (270,70) is blue and (130,70) is not.
            Assert.Equal(new[] { 0, 0, 255 }, pixel(270, 70));
            Assert.Equal(new[] { 255, 255, 255 }, pixel(130, 70));

            // reversed corners are put in order; the appearance takes the new size
            square.PDFRectangle = new PDFRectangle(300, 400, 100, 250);
            // The corners 300,400 and 100,250 are stored lowest first; the appearance then
            // measures 300 − 100 = 200 by 400 − 250 = 150.
            Assert.Equal(new double[] { 100, 250, 300, 400 }, square.Dictionary.Array("/Rect").ToArray());
            Assert.Equal(200, square.Appearance.Width);
            Assert.Equal(150, square.Appearance.Height);

            // a media box away from the origin: the rectangle is placed from its corner, and read back
            PDFPage moved = DrawingTests.A4Page(document);
            moved.MediaBox = new PDFRectangle(100, 100, 695, 942);
            SquareAnnotation placed = new SquareAnnotation();
            moved.Annotations.Add(placed);
            placed.Rectangle = new RectangleF(100, 50, 200, 40);
            // The media box is 595 by 842 at origin 100,100. x 100..300 shifts to 200..400, and y
            // is measured down from the top at 942, giving 942 − 90 = 852 to 942 − 50 = 892.
            Assert.Equal(new double[] { 200, 852, 400, 892 }, placed.Dictionary.Array("/Rect").ToArray());
            Assert.Equal(new RectangleF(100, 50, 200, 40), placed.Rectangle);
        }

        [Fact]
        public void EachActionGoesUnderItsTriggerAndNullRemovesIt()
        {
            SquareAnnotation square = new SquareAnnotation();
            // A plain /A action is planted first so the loop can show that setting MouseUp removes
            // it.
            square.Dictionary["/A"] = new PDFGoToAction().Dictionary;
            Action<PDFAction>[] setters = { a => square.MouseEnter = a, a => square.MouseLeave = a, a => square.MouseDown = a,
                a => square.MouseUp = a, a => square.PageOpen = a, a => square.PageClose = a, a => square.PageShow = a, a => square.PageHide = a };
            // These are the PDF additional-action keys for enter, exit, down, up, page open, page
            // close, page visible and page invisible, matched index by index with the setters.
            string[] triggers = { "/E", "/X", "/D", "/U", "/PO", "/PC", "/PV", "/PI" };
            for (int i = 0; i < setters.Length; i++)
            {
                PDFJavaScriptAction script = new PDFJavaScriptAction();
                setters[i](script);
                // Assert.Same requires the action's own dictionary object to be stored under /AA.
                Assert.Same(script.Dictionary, square.Dictionary.Dictionary("/AA", null)[triggers[i]]);
            }
            // the mouse-up action replaces the plain /A action
            Assert.Null(square.Dictionary["/A"]);

            // an annotation read from a file gets each action back from its trigger
            SquareAnnotation loaded = new SquareAnnotation(new PDFCosObject(square.Dictionary));
            PDFAction[] actions = { loaded.MouseEnter, loaded.MouseLeave, loaded.MouseDown, loaded.MouseUp, loaded.PageOpen, loaded.PageClose, loaded.PageShow, loaded.PageHide };
            for (int i = 0; i < actions.Length; i++)
                Assert.Same(square.Dictionary.Dictionary("/AA", null)[triggers[i]], actions[i].Dictionary);

            // Clearing every trigger except the last leaves /AA holding only /PI. Clearing that
            // one too removes the /AA entry itself, not just its last key.
            for (int i = 0; i < setters.Length - 1; i++)
                setters[i](null);
            Assert.Equal(new[] { "/PI" }, square.Dictionary.Dictionary("/AA", null).Keys);
            square.PageHide = null;
            Assert.Null(square.Dictionary["/AA"]);
        }

        [Fact]
        public void DatesFlagsAndContentsReadBackAsSet()
        {
            SquareAnnotation square = new SquareAnnotation();
            // A new annotation starts with only the Print flag set.
            Assert.Equal(PDFAnnotationFlags.Print, square.Flags);
            // The time has whole seconds and a local kind, so a round trip through a
            // second-resolution PDF date must return an equal value.
            DateTime created = new DateTime(2024, 3, 1, 9, 30, 15, DateTimeKind.Local);
            square.CreationDate = created;
            square.ModifiedDate = created.AddDays(1);
            square.Flags = PDFAnnotationFlags.Hidden | PDFAnnotationFlags.Locked;
            square.Contents = "합계 (total)";
            Assert.Equal(created, square.CreationDate);
            Assert.Equal(created.AddDays(1), square.ModifiedDate);
            Assert.Equal(PDFAnnotationFlags.Hidden | PDFAnnotationFlags.Locked, square.Flags);
            Assert.Equal("합계 (total)", square.Contents);
        }

        [Fact]
        public void StandardAppearanceIsRebuiltButACustomOneIsKept()
        {
            PDFDocument document = new PDFDocument();
            PDFPage page = DrawingTests.A4Page(document);
            SquareAnnotation plain = new SquareAnnotation(), custom = new SquareAnnotation(), removed = new SquareAnnotation();
            page.Annotations.Add(plain);
            page.Annotations.Add(custom);
            page.Annotations.Add(removed);
            plain.Rectangle = new RectangleF(50, 50, 80, 40);
            custom.Rectangle = new RectangleF(50, 150, 80, 40);

            // a colour change rebuilds the standard appearance, dropping what was drawn on it
            plain.Color = new PDFRgbColor(0, 255, 0);
            PDFAnnotationAppearance first = plain.Appearance;
            plain.Color = new PDFRgbColor(0, 0, 255);
            // Changing the colour replaced the standard appearance with a new object, so anything
            // drawn on the first one is gone.
            Assert.NotSame(first, plain.Appearance);

            // an appearance the caller sets stays
            PDFAnnotationAppearance own = new PDFAnnotationAppearance { Width = 80, Height = 40 };
            custom.Appearance = own;
            custom.Color = new PDFRgbColor(255, 0, 0);
            // An appearance the caller assigned survives a colour change; only the standard one is
            // rebuilt.
            Assert.Same(own, custom.Appearance);

            page.Annotations.Remove(removed);
            // Removing an annotation from the page collection also clears its Page back-reference.
            Assert.Null(removed.Page);
            PdfFile pdf = PDFDocumentTests.Reopen(document);
            Assert.Equal(2, Annots(pdf, 0).Count);
            Func<int, int, int[]> pixel = DrawingTests.Render(document);
            // The point (50,70) is on the left edge of the plain annotation, which shows the
            // latest blue outline. The custom annotation's own appearance is empty, so its edge at
            // (50,170) stays white.
            Assert.Equal(new[] { 0, 0, 255 }, pixel(50, 70));
            Assert.Equal(new[] { 255, 255, 255 }, pixel(50, 170));

            page.Annotations.Clear();
            // After Clear, the reopened page reports no annotations, whether /Annots is missing or
            // empty.
            Assert.Empty(Annots(PDFDocumentTests.Reopen(document), 0));
        }
    }
}
