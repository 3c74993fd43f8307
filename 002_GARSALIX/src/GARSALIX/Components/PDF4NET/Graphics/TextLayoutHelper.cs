/*
 * Turns pen and brush choices, alignment flags and a bounding box into text placement. It picks a
 * text rendering mode, shifts an anchor point for alignment, breaks a string into lines that fit a
 * width, and selects which of those lines fit a height while reporting where the first baseline
 * falls. The usual flow is SplitLines, then FitLines on its output, with AlignText positioning
 * single strings. Font metrics drive every vertical calculation, with Ascent and Descent scaled by
 * Size / 1000.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GARSALIX.Components.PDF4NET.Graphics;
using GARSALIX.Components.PDF4NET.Graphics.Fonts;
using GARSALIX.Components.PDF4NET.Graphics.Shapes;
using Layout;

namespace GARSALIX.Components.PDF4NET.Graphics
{
    internal class TextLayoutHelper
    {
        /// <summary>
        /// Maps to the PDF text rendering mode operand: 0 fill, 1 stroke, 2 fill then stroke, 3
        /// invisible. A pen or brush whose Color is null counts as absent, so with neither usable
        /// the text is drawn invisibly.
        /// </summary>
        internal static int GetTextRenderingMode(PDFPen pen, PDFBrush brush)
        {
            int mode = 3;
            if (pen != null && pen.Color != null && brush != null && brush.Color != null)
            {
                mode = 2;
            }
            else if (pen != null && pen.Color != null)
            {
                mode = 1;
            }
            else if (brush != null && brush.Color != null)
            {
                mode = 0;
            }
            return mode;
        }

        internal static void AlignText(string text, PDFFontBase font, PDFTextAlign align, ref double x, ref double y, double angle, HorizontalDirection context, VerticalDirection direction)
        {
            // Measures the string with the font so the width-based overload can compute the
            // horizontal shift.
            double width = font.MeasureString(text);
            AlignText(width, font, align, ref x, ref y, angle, context, direction);
        }

        internal static void AlignText(double width, PDFFontBase font, PDFTextAlign align, ref double x, ref double y, double angle, HorizontalDirection context, VerticalDirection direction)
        {
            // Vertical flags are tested in a fixed order and each match overwrites shiftY, so when
            // several are set the last one tested wins: DescCenter beats DescTop, which beats
            // Bottom, and so on. Right likewise beats Center and Left.
            double shiftX = 0;
            double shiftY = 0;
            if ((align & PDFTextAlign.Top) == PDFTextAlign.Top)
            {
                // The sign flips with the vertical direction; ApplyOffset adds shiftY to y.
                shiftY = direction == VerticalDirection.TopToBottom ? font.AbsoluteHeight : -font.AbsoluteHeight;
            }
            if ((align & PDFTextAlign.VCenter) == PDFTextAlign.VCenter)
            {
                shiftY = direction == VerticalDirection.TopToBottom ? font.AbsoluteHeight / 2 : -font.AbsoluteHeight / 2;
            }
            if ((align & PDFTextAlign.Bottom) == PDFTextAlign.Bottom)
            {
                shiftY = 0;
            }
            if ((align & PDFTextAlign.DescTop) == PDFTextAlign.DescTop)
            {
                // Example: Descent -200 at Size 10 gives 1.2 * -200 * 10 / 1000 = -2.4.
                shiftY = direction == VerticalDirection.TopToBottom ? 1.2 * font.Metrics.Descent * font.Size / 1000 : -1.2 * font.Metrics.Descent * font.Size / 1000;
            }
            if ((align & PDFTextAlign.DescCenter) == PDFTextAlign.DescCenter)
            {
                shiftY = direction == VerticalDirection.TopToBottom ? (font.AbsoluteHeight + font.Metrics.Descent * font.Size / 1000) / 2 : -(font.AbsoluteHeight + font.Metrics.Descent * font.Size / 1000) / 2;
            }
            if ((align & PDFTextAlign.Left) == PDFTextAlign.Left)
            {
                shiftX = 0;
            }
            if ((align & PDFTextAlign.Center) == PDFTextAlign.Center)
            {
                // Example: width 100 with Center gives shiftX 50, which ApplyOffset subtracts from
                // x.
                shiftX = width / 2;
            }
            if ((align & PDFTextAlign.Right) == PDFTextAlign.Right)
            {
                shiftX = width;
            }
            ApplyOffset(ref x, ref y, shiftX, shiftY, angle, context, direction);
        }

        internal static void ApplyOffset(ref double x, ref double y, double shiftX, double shiftY, double angle, HorizontalDirection context, VerticalDirection direction)
        {
            // The shift is applied to unrotated coordinates: x moves back by shiftX and y moves by
            // shiftY.
            double newX = x - shiftX;
            double newY = y + shiftY;
            // Transform receives the original point, the shifted point, the angle and both
            // directions. Its outputs then replace x and y through the ref parameters.
            global::ContentStream.ContentWriter.Transform(x, y, newX, newY, angle, context, direction, out x, out y);
        }

        internal static List<string> SplitLines(string text, PDFFontBase font, double width, PDFTextFormatOptions options)
        {
            List<string> lines = new List<string>();
            int length = 0;
            double available;
            bool firstLine = true;
            // Tabs become four spaces and every line ending becomes a single '\r'. "\r\n" is
            // replaced before a lone '\n'; in the other order each CRLF would turn into two
            // breaks.
            StringBuilder builder = new StringBuilder(text);
            builder.Replace("\t", "    ");
            builder.Replace("\r\n", "\r");
            builder.Replace("\n", "\r");
            string remaining = builder.ToString();
            while (-1 == -1)
            {
                // The first line of each paragraph loses FirstLineIndent from the available width.
                // This holds at the start and after any line ending in '\r'.
                available = firstLine ? width - options.FirstLineIndent : width;
                // The 0.01 allowance admits text whose measured width equals the limit despite a
                // small rounding error.
                length = font.GetFittedTextLength(remaining, available + 0.01f, options);
                if (length == 0)
                {
                    // Nothing fits, so the loop ends and any remaining text is left out of the
                    // result.
                    break;
                }
                firstLine = false;
                if (length < 0)
                {
                    // Only the magnitude of a negative length is used here.
                    length = -length;
                }
                string line = remaining.Substring(0, length);
                lines.Add(line);
                char lastChar = line[line.Length - 1];
                // Lines keep their trailing '\r'. A line ending in one closes a paragraph, so the
                // next line gets the indent again.
                if (lastChar == '\r')
                {
                    firstLine = true;
                }
                // Stops once the fitted length covers all the remaining text.
                if (length == remaining.Length)
                {
                    break;
                }
                remaining = remaining.Substring(length);
            }
            return lines;
        }

        internal static List<string> FitLines(List<string> lines, double height, PDFFontBase font, PDFTextFormatOptions options, out double firstBaseline)
        {
            // NaN marks that no baseline has been chosen yet. With a ClipText value outside the
            // three handled ones, no lines are added and it can stay NaN.
            firstBaseline = double.NaN;
            double lineHeight = font.Height;
            List<string> result = new List<string>();
            double offset;
            int index;
            double textHeight, position;
            int centerIndex;
            double blockHeight, descPosition;
            int descIndex;
            double bottomPosition;
            int bottomIndex;
            double descBottomPosition;
            int descBottomIndex;
            // Each alignment block below appends to the same result, so a combination of vertical
            // flags gathers lines more than once.
            if ((options.Align & PDFTextAlign.Top) == PDFTextAlign.Top)
            {
                // With top alignment the first baseline sits one AbsoluteHeight below the top
                // edge.
                firstBaseline = font.AbsoluteHeight;
                offset = 0;
                for (index = 0; index < lines.Count; index++)
                {
                    PDFClipText clip = options.ClipText;
                    switch (clip)
                    {
                        // ClipGlyphs keeps a line that overflows the height and stops after it, so
                        // a partly visible line is still drawn.
                        case PDFClipText.ClipGlyphs:
                            result.Add(lines[index]);
                            if (offset + lineHeight > height)
                            {
                                // Setting the index to Count ends the loop once continue runs the
                                // increment.
                                index = lines.Count;
                                continue;
                            }
                            offset = offset + lineHeight + options.LineSpacing;
                            continue;

                        // ClipWords stops before the first line that would cross the height.
                        // Example: height 30, lineHeight 12, no spacing. Offsets 0 and 12 fit, but
                        // 24 + 12 = 36 does not, so two lines are kept.
                        case PDFClipText.ClipWords:
                            if (offset + lineHeight > height)
                            {
                                index = lines.Count;
                                continue;
                            }
                            result.Add(lines[index]);
                            offset = offset + lineHeight + options.LineSpacing;
                            continue;

                        case PDFClipText.ClipNone:
                            // ClipNone keeps every line: break leaves the switch and reaches the
                            // Add below, while the continue statements skip it.
                            break;

                        default:
                            continue;
                    }
                    result.Add(lines[index]);
                }
            }
            if ((options.Align & PDFTextAlign.VCenter) == PDFTextAlign.VCenter)
            {
                // The block height counts the first line as AbsoluteHeight and each further line
                // as lineHeight plus spacing. position is the centred top of the block and goes
                // negative when the block is taller than the box. Example: 3 lines, AbsoluteHeight
                // 10, lineHeight 12, no spacing, height 40 give textHeight 34 and position 3.
                textHeight = font.AbsoluteHeight + (lines.Count - 1) * lineHeight + (lines.Count - 1) * options.LineSpacing;
                position = (height - textHeight) / 2;
                for (centerIndex = 0; centerIndex < lines.Count; centerIndex++)
                {
                    PDFClipText clip = options.ClipText;
                    switch (clip)
                    {
                        case PDFClipText.ClipGlyphs:
                            // Lines whose bottom lies above the top edge are skipped; the first
                            // line kept sets the baseline.
                            if (position + lineHeight > 0)
                            {
                                if (double.IsNaN(firstBaseline))
                                {
                                    firstBaseline = position + font.AbsoluteHeight;
                                }
                                result.Add(lines[centerIndex]);
                            }
                            if (position + lineHeight > height)
                            {
                                centerIndex = lines.Count;
                                continue;
                            }
                            position = position + lineHeight + options.LineSpacing;
                            continue;

                        case PDFClipText.ClipWords:
                            // ClipWords keeps a line only once its bottom passes AbsoluteHeight
                            // and it ends within the height.
                            if (position + lineHeight > font.AbsoluteHeight)
                            {
                                if (double.IsNaN(firstBaseline))
                                {
                                    firstBaseline = position + font.AbsoluteHeight;
                                }
                                if (position + lineHeight > height)
                                {
                                    // The first line is kept even when its full line height
                                    // overflows, as long as its AbsoluteHeight fits.
                                    if (centerIndex == 0 && position + font.AbsoluteHeight <= height)
                                    {
                                        result.Add(lines[centerIndex]);
                                    }
                                    centerIndex = lines.Count;
                                    continue;
                                }
                                result.Add(lines[centerIndex]);
                            }
                            position = position + lineHeight + options.LineSpacing;
                            continue;

                        case PDFClipText.ClipNone:
                            break;

                        default:
                            continue;
                    }
                    if (double.IsNaN(firstBaseline))
                    {
                        firstBaseline = position + font.AbsoluteHeight;
                    }
                    result.Add(lines[centerIndex]);
                }
            }
            if ((options.Align & PDFTextAlign.DescCenter) == PDFTextAlign.DescCenter)
            {
                // This reassigns the lineHeight shared with the Bottom and DescTop blocks. When
                // DescCenter is combined with them, they step by ascent minus descent instead of
                // font.Height.
                lineHeight = (font.Metrics.Ascent - font.Metrics.Descent) * font.Size / 1000;
                // Here every line, the first included, counts its full ascent-to-descent height.
                blockHeight = lines.Count * lineHeight + (lines.Count - 1) * options.LineSpacing;
                descPosition = (height - blockHeight) / 2;
                for (descIndex = 0; descIndex < lines.Count; descIndex++)
                {
                    PDFClipText clip = options.ClipText;
                    switch (clip)
                    {
                        case PDFClipText.ClipGlyphs:
                            if (descPosition + lineHeight > 0)
                            {
                                if (double.IsNaN(firstBaseline))
                                {
                                    firstBaseline = descPosition + font.AbsoluteHeight;
                                }
                                result.Add(lines[descIndex]);
                            }
                            if (descPosition + lineHeight > height)
                            {
                                descIndex = lines.Count;
                                continue;
                            }
                            descPosition = descPosition + lineHeight + options.LineSpacing;
                            continue;

                        case PDFClipText.ClipWords:
                            if (descPosition + lineHeight > font.AbsoluteHeight)
                            {
                                if (double.IsNaN(firstBaseline))
                                {
                                    firstBaseline = descPosition + font.AbsoluteHeight;
                                }
                                if (descPosition + lineHeight > height)
                                {
                                    if (descIndex == 0 && descPosition + font.AbsoluteHeight <= height)
                                    {
                                        result.Add(lines[descIndex]);
                                    }
                                    descIndex = lines.Count;
                                    continue;
                                }
                                result.Add(lines[descIndex]);
                            }
                            descPosition = descPosition + lineHeight + options.LineSpacing;
                            continue;

                        case PDFClipText.ClipNone:
                            break;

                        default:
                            continue;
                    }
                    if (double.IsNaN(firstBaseline))
                    {
                        firstBaseline = descPosition + font.AbsoluteHeight;
                    }
                    result.Add(lines[descIndex]);
                }
            }
            if ((options.Align & PDFTextAlign.Bottom) == PDFTextAlign.Bottom)
            {
                bottomPosition = height;
                // Works upward from the last line, inserting at the front so the result keeps the
                // original order. bottomPosition is the baseline of the line being placed and
                // starts at the box height.
                for (bottomIndex = lines.Count - 1; bottomIndex >= 0; bottomIndex--)
                {
                    var clip = options.ClipText;
                    switch (clip)
                    {
                        case PDFClipText.ClipGlyphs:
                            // ClipGlyphs keeps a line while its baseline lies below the top edge,
                            // even if its ascent is cut off.
                            if (bottomPosition > 0)
                            {
                                result.Insert(0, lines[bottomIndex]);
                                bottomPosition -= lineHeight + options.LineSpacing;
                                if (bottomIndex != 0)
                                {
                                    continue;
                                }
                                // Adding the step back undoes the decrement, giving the baseline
                                // of the line just placed.
                                firstBaseline = bottomPosition + (lineHeight + options.LineSpacing);
                                continue;
                            }
                            // On rejection the reported baseline is that of the last line
                            // accepted, which is the topmost one kept, and the loop ends.
                            firstBaseline = bottomPosition + (lineHeight + options.LineSpacing);
                            bottomIndex = -1;
                            continue;

                        case PDFClipText.ClipWords:
                            // ClipWords also needs room for the full AbsoluteHeight above the
                            // baseline. Example: height 30, AbsoluteHeight 10, lineHeight 12, no
                            // spacing, four lines. Baselines 30 and 18 pass and 6 fails, so the
                            // last two lines are kept and firstBaseline is 18.
                            if (bottomPosition - font.AbsoluteHeight > 0)
                            {
                                result.Insert(0, lines[bottomIndex]);
                                bottomPosition -= lineHeight + options.LineSpacing;
                                if (bottomIndex != 0)
                                {
                                    continue;
                                }
                                firstBaseline = bottomPosition + (lineHeight + options.LineSpacing);
                                continue;
                            }
                            firstBaseline = bottomPosition + (lineHeight + options.LineSpacing);
                            bottomIndex = -1;
                            continue;

                        case PDFClipText.ClipNone:
                            break;

                        default:
                            continue;
                    }
                    if (bottomIndex == 0)
                    {
                        firstBaseline = bottomPosition;
                    }
                    result.Insert(0, lines[bottomIndex]);
                    bottomPosition -= lineHeight + options.LineSpacing;
                }
            }
            if ((options.Align & PDFTextAlign.DescTop) == PDFTextAlign.DescTop)
            {
                // Same upward walk as the Bottom block, but every reported baseline adds the 1.2 *
                // Descent * Size / 1000 term that AlignText uses for DescTop.
                descBottomPosition = height;
                for (descBottomIndex = lines.Count - 1; descBottomIndex >= 0; descBottomIndex--)
                {
                    switch (options.ClipText)
                    {
                        case PDFClipText.ClipGlyphs:
                            if (descBottomPosition > 0)
                            {
                                result.Insert(0, lines[descBottomIndex]);
                                descBottomPosition -= lineHeight + options.LineSpacing;
                                if (descBottomIndex != 0)
                                {
                                    continue;
                                }
                                firstBaseline = descBottomPosition + (lineHeight + options.LineSpacing) + 1.2 * font.Metrics.Descent * font.Size / 1000;
                                continue;
                            }
                            firstBaseline = descBottomPosition + (lineHeight + options.LineSpacing) + 1.2 * font.Metrics.Descent * font.Size / 1000;
                            descBottomIndex = -1;
                            continue;

                        case PDFClipText.ClipWords:
                            if (descBottomPosition - font.AbsoluteHeight > 0)
                            {
                                result.Insert(0, lines[descBottomIndex]);
                                descBottomPosition -= lineHeight + options.LineSpacing;
                                if (descBottomIndex != 0)
                                {
                                    continue;
                                }
                                firstBaseline = descBottomPosition + (lineHeight + options.LineSpacing) + 1.2 * font.Metrics.Descent * font.Size / 1000;
                                continue;
                            }
                            firstBaseline = descBottomPosition + (lineHeight + options.LineSpacing) + 1.2 * font.Metrics.Descent * font.Size / 1000;
                            descBottomIndex = -1;
                            continue;

                        case PDFClipText.ClipNone:
                            break;

                        default:
                            continue;
                    }
                    if (descBottomIndex == 0)
                    {
                        firstBaseline = descBottomPosition + 1.2 * font.Metrics.Descent * font.Size / 1000;
                    }
                    result.Insert(0, lines[descBottomIndex]);
                    descBottomPosition -= lineHeight + options.LineSpacing;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns 0 for a null or empty string.
        /// </summary>
        internal static int CountChar(string text, char ch)
        {
            int count = 0;
            if (text != null)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == ch)
                    {
                        count++;
                    }
                }
            }
            return count;
        }
    }
}
