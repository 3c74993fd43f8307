/*
 * Builds PDF content-stream operators as ASCII text and appends them to a caller-supplied
 * MemoryStream. Every method writes at once and returns nothing, so the order of calls is the
 * order of operators in the output. Numbers are formatted with InvariantCulture and the 0.########
 * pattern, which gives at most eight decimals, no trailing zeros and a '.' separator whatever the
 * machine culture is. The shape helpers rotate their points with Transform around the shape's (x,
 * y) origin, then build a path from MoveTo, LineTo, CurveTo and ClosePath. A path must then be
 * finished by a painting or clipping call, and text operators belong between BeginText and
 * EndText. The class keeps no state and checks none of these orderings.
 */
using System;
using System.IO;
using System.Drawing.Drawing2D;
using System.Text;

namespace ContentStream
{
	/// <summary>
	/// Collection of utility functions used for content stream generation.
	/// </summary>
	internal class ContentWriter
	{
        #region Transform

        /// <summary>
        /// Transforms a point using specified transformation.
        /// </summary>
        /// <param name="x1">X coordinate of starting point.</param>
        /// <param name="y1">Y coordinate of starting point.</param>
        /// <param name="x2">X coordinate of point to be transformed.</param>
        /// <param name="y2">Y coordinate of point to be transformed.</param>
        /// <param name="r">Rotation angle.</param>
        /// <param name="x">X coordinate of transformed point.</param>
        /// <param name="y">Y coordinate of transformed point.</param>
        internal static void Transform(double x1, double y1, double x2, double y2, double r,
            out double x, out double y)
        {
            // Delegates with left-to-right and top-to-bottom directions.
            Transform(x1, y1, x2, y2, r, global::Layout.HorizontalDirection.LeftToRight,
                global::Layout.VerticalDirection.TopToBottom, out x, out y);
        }

		/// <summary>
		/// Transforms a point using specified transformation.
		/// </summary>
        /// <param name="x1">X coordinate of starting point.</param>
        /// <param name="y1">Y coordinate of starting point.</param>
        /// <param name="x2">X coordinate of point to be transformed.</param>
        /// <param name="y2">Y coordinate of point to be transformed.</param>
        /// <param name="r">Rotation angle.</param>
		/// <param name="horizontal">Horizontal direction.</param>
        /// <param name="vertical">Vertical direction.</param>
		/// <param name="x">X coordinate of transformed point.</param>
		/// <param name="y">Y coordinate of transformed point.</param>
        internal static void Transform(double x1, double y1, double x2, double y2,
            double r, global::Layout.HorizontalDirection horizontal, global::Layout.VerticalDirection vertical,
            out double x, out double y)
        {
            x = x2;
            y = y2;
            
            // Distance from the pivot (x1, y1) to the point stays fixed, so the point moves along
            // a circle around the pivot; a point equal to the pivot gives 0 and comes back
            // unchanged.
            double distance = Math.Sqrt((x2 - x1)*(x2 - x1) + (y2 - y1)*(y2 - y1));
            // Angle of the point in degrees, with the y difference reversed (y1 - y2) so that
            // growing y counts as downward; Atan2 covers all four quadrants and a zero x
            // difference.
            double angle = Math.Atan2(y1 - y2, x2 - x1)*180/Math.PI;
            // The rotation is added in degrees, so a positive r turns the point toward smaller y.
            angle += r;

            // Converts back to Cartesian coordinates and subtracts y again to match the reversed
            // axis. Example: pivot (0, 0), point (10, 0), r = 90 gives distance 10 and angle 0 +
            // 90, so x = 10·cos 90° ≈ 0 and y = 0 - 10·sin 90° = -10.
            x = x1 + distance*Math.Cos(angle*Math.PI/180);
            y = y1 - distance*Math.Sin(angle*Math.PI/180);
        }

		/// <summary>
		/// Writes rotation matrix.
		/// </summary>
		/// <param name="stream">Data stream to be written into.</param>
        /// <param name="x">X location.</param>
        /// <param name="y">Y location.</param>
        /// <param name="cx">Horizontal offset.</param>
        /// <param name="cy">Vertical offset.</param>
        /// <param name="r">Rotation angle.</param>
        internal static void WriteRotation(MemoryStream stream, double x, double y, double cx, double cy, int r)
        {
            byte[] array = null;

            // Only 0, 90, 180, 270 and -90 have cases. Each case writes a translation followed by
            // one or two more cm matrices. Because cm multiplies onto the front of the current
            // matrix, the matrix written last is applied to drawing coordinates first.
            switch (r)
            {
                case (0):
                    {
                        var sb = new StringBuilder();

                        // Case 0 translates to (x, cy) and then mirrors y, so a later point (px,
                        // py) lands at (px + x, cy - py).
                        sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                            "1 0 0 1 {0:0.########} {1:0.########} cm\n", x, cy);

                        sb.Append("1 0 0 -1 0 0 cm\n");

                        array = Encoding.ASCII.GetBytes(sb.ToString());
                        break;
                    }
                case (90):
                    {
                        var sb = new StringBuilder();

                        sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                            "1 0 0 1 {0:0.########} {1:0.########} cm\n", x, y);

                        // Quarter-turn matrix. Together with the flip after it and the translation
                        // to (x, y) before it, a point (px, py) maps to (x + py, y + px).
                        sb.Append("0 1 -1 0 0 0 cm\n");

                        sb.Append("1 0 0 -1 0 0 cm\n");

                        array = Encoding.ASCII.GetBytes(sb.ToString());
                        break;
                    }
                case (180):
                    {
                        var sb = new StringBuilder();

                        sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                            "1 0 0 1 {0:0.########} {1:0.########} cm\n", cx, y);

                        // Case 180 mirrors x only and adds no vertical flip, so a point (px, py)
                        // maps to (cx - px, y + py).
                        sb.Append("-1 0 0 1 0 0 cm\n");

                        array = Encoding.ASCII.GetBytes(sb.ToString());
                        break;
                    }
                case (270):
                case (-90):
                    {
                        var sb = new StringBuilder();

                        sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                            "1 0 0 1 {0:0.########} {1:0.########} cm\n", cx, cy);

                        // Combined with the following flip and the translation to (cx, cy), a
                        // point (px, py) maps to (cx - py, cy - px).
                        sb.Append("0 -1 1 0 0 0 cm\n");

                        sb.Append("1 0 0 -1 0 0 cm\n");

                        array = Encoding.ASCII.GetBytes(sb.ToString());
                        break;
                    }
            }

            stream.Write(array, 0, array.Length);
        }

        #endregion

		/// <summary>
		/// Writes line width.
		/// </summary>
		/// <param name="stream">Data stream to be written to.</param>
        /// <param name="width">Line width.</param>
        internal static void SetLineWidth(MemoryStream stream, double width)
        {
            // The format drops trailing zeros, so 1.5 is written as "1.5 w" and 2.0 as "2 w".
            string content = string.Format( System.Globalization.CultureInfo.InvariantCulture,
                "{0:0.########} w\n", width);
            byte[] array = System.Text.Encoding.ASCII.GetBytes( content );
            stream.Write( array, 0, array.Length );
        }

        /// <summary>
        /// Writes line cap.
        /// </summary>
        /// <param name="stream">Data stream to be written to.</param>
        /// <param name="cap">Line cap.</param>
        internal static void SetLineCap(MemoryStream stream, GARSALIX.Components.PDF4NET.Graphics.PDFLineCap cap)
        {
            // The enum's underlying numeric value becomes the J operand, so the output depends on
            // how that enum numbers its members.
            string content = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "{0} J\n", (int) cap);
            byte[] array = System.Text.Encoding.ASCII.GetBytes(content);
            stream.Write(array, 0, array.Length);
        }

        /// <summary>
        /// Writes line join content.
        /// </summary>
        /// <param name="stream">Data stream to be written to.</param>
        /// <param name="join">Line join.</param>
        internal static void SetLineJoin(MemoryStream stream, GARSALIX.Components.PDF4NET.Graphics.PDFLineJoin join)
        {
            // As with the cap, the join enum's numeric value is written unchanged as the j
            // operand.
            string content = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "{0} j\n", (int)join);
            byte[] array = System.Text.Encoding.ASCII.GetBytes(content);
            stream.Write(array, 0, array.Length);
        }

        /// <summary>
        /// Writes line dash array content.
        /// </summary>
        /// <param name="stream">Data stream to be written to.</param>
        /// <param name="array">Dash lengths.</param>
        /// <param name="phase">Dash phase.</param>
        internal static void SetDashPattern(MemoryStream stream, double[] array, double phase)
        {
            byte[] content = null;

            // A null array writes an empty dash array with phase 0, which selects a solid line;
            // the phase argument is dropped in that case.
            if (array == null)
            {
                content = Encoding.ASCII.GetBytes("[] 0 d\n");
            }
            else
            {
                // A space follows each length, so { 3, 2 } with phase 1 becomes "[3 2 ] 1 d", and
                // an empty array with phase 1 becomes "[] 1 d".
                StringBuilder sb = new StringBuilder();
                sb.Append("[");
                for (int i = 0; i < array.Length; i++)
                {
                    sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                        "{0:0.########} ", array[i]);
                }
                sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                    "] {0:0.########} d\n", phase);
                content = Encoding.ASCII.GetBytes(sb.ToString());
            }

            stream.Write(content, 0, content.Length);
        }

        /// <summary>
        /// Writes transformation matrix.
        /// </summary>
        /// <param name="stream">Data stream to be written to.</param>
        /// <param name="m11">A11 element of transformation matrix.</param>
        /// <param name="m12">A12 element of transformation matrix.</param>
        /// <param name="m21">A21 element of transformation matrix.</param>
        /// <param name="m22">A22 element of transformation matrix.</param>
        /// <param name="m31">A31 element of transformation matrix.</param>
        /// <param name="m32">A32 element of transformation matrix.</param>
        internal static void SetMatrix(MemoryStream stream, double m11, double m12, double m21,
            double m22, double m31, double m32)
        {
            // Operands are written in the a b c d e f order that cm expects. cm concatenates this
            // matrix with the current transformation instead of replacing it, and m31, m32 are the
            // translation part.
            byte[] content = System.Text.Encoding.ASCII.GetBytes( string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                "{0:0.########} {1:0.########} {2:0.########} {3:0.########} {4:0.########} {5:0.########} cm\n",
                m11, m12, m21, m22, m31, m32 ));
            stream.Write(content, 0, content.Length);
        }


		/// <summary>
		/// Sets specified graphical state.
		/// </summary>
        /// <param name="stream">Data stream for writing operators.</param>
		/// <param name="gs">The name of the graphical state as it appears in
		/// the "ExtGState" resource directory.</param>
        internal static void SetGraphicsState(MemoryStream stream, string gs)
        {
            // The name is written verbatim, so any prefix the resource key needs must already be
            // part of gs; Encoding.ASCII turns non-ASCII characters into '?'.
            string content = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} gs\n", gs );
            byte[] array = System.Text.Encoding.ASCII.GetBytes( content );
            stream.Write( array, 0, array.Length );
        }

        /// <summary>
        /// Saves current graphical state by pushing to the stack of saved states.
        /// </summary>
        /// <param name="stream">Data stream for writing operators.</param>
        internal static void SaveState(MemoryStream stream)
        {
            // q pushes the whole graphics state, including the current transformation, clipping
            // path and colors. Every SaveState needs a matching RestoreState in the same stream.
            byte[] array = System.Text.Encoding.ASCII.GetBytes("q\n");
            stream.Write(array, 0, array.Length);
        }

        /// <summary>
        /// Restores saved state by removing from the stack of saved states.
        /// </summary>
        /// <param name="stream">Data stream for writing operators.</param>
        internal static void RestoreState(MemoryStream stream)
        {
            // Q pops the state saved by the latest unmatched q, which undoes any cm, clip or color
            // change made since then.
            byte[] array = System.Text.Encoding.ASCII.GetBytes("Q\n");
            stream.Write(array, 0, array.Length);
        }

        /// <summary>
        /// Writes clipping operator.
        /// </summary>
        /// <param name="stream">Data stream for writing operators.</param>
        internal static void Clip(MemoryStream stream)
        {
            // W makes the current path the clipping path under the nonzero winding rule, and n
            // then ends the path without painting it. A path must therefore be built before this
            // call and a new one started after it.
            byte[] array = System.Text.Encoding.ASCII.GetBytes("W\nn\n");
            stream.Write(array, 0, array.Length);
        }

        /// <summary>
        /// Writes eoclipping operator.
        /// </summary>
        /// <param name="stream">Data stream for writing operators.</param>
        internal static void EoClip(MemoryStream stream)
        {
            // Works like Clip but uses the even-odd rule, so nested subpaths leave holes in the
            // clip region.
            byte[] array = System.Text.Encoding.ASCII.GetBytes("W*\nn\n");
            stream.Write(array, 0, array.Length);
        }

        #region Colors
		/// <summary>
		/// Writes stroking color space.
		/// </summary>
		/// <param name="stream">Data stream for writing operators.</param>
		/// <param name="color">Color containing color space and color data.</param>
        internal static void SetStrokeColorSpace(MemoryStream stream, GARSALIX.Components.PDF4NET.Graphics.PDFColor color)
        {
            // The color space name is written verbatim before CS. CS resets the stroking color to
            // that space's initial value, so SetStrokeColor has to come after it.
            string content = string.Format( System.Globalization.CultureInfo.InvariantCulture, "{0} CS\n",
				color.ColorSpace.Name );
			byte[] buffer = System.Text.Encoding.ASCII.GetBytes( content );
			stream.Write( buffer, 0, buffer.Length );
		}

		/// <summary>
		/// Writes nonstroking color space.
		/// </summary>
		/// <param name="stream">Data stream for writing operators.</param>
		/// <param name="color">Color containing color space and color data.</param>
        internal static void SetFillColorSpace( MemoryStream stream, GARSALIX.Components.PDF4NET.Graphics.PDFColor color )
		{
            // Lowercase cs does the same for the nonstroking (fill) color space; SetFillColor has
            // to follow it.
            string content = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} cs\n",
				color.ColorSpace.Name );
			byte[] buffer = System.Text.Encoding.ASCII.GetBytes( content );
			stream.Write( buffer, 0, buffer.Length );
		}

		/// <summary>
		/// Writes stroking color.
		/// </summary>
		/// <param name="stream">Data stream for writing operators.</param>
		/// <param name="color">Color containing color space and color data.</param>
        internal static void SetStrokeColor(MemoryStream stream, GARSALIX.Components.PDF4NET.Graphics.PDFColor color)
		{
			// No operator is added here; the line written is whatever ToStrokePatternString
			// returns, followed by a newline.
			string content = string.Format( System.Globalization.CultureInfo.InvariantCulture, "{0}\n",
				color.ToStrokePatternString() );
			byte[] buffer = System.Text.Encoding.ASCII.GetBytes( content );
			stream.Write( buffer, 0, buffer.Length );
		}

		/// <summary>
		/// Writes nonstroking color.
		/// </summary>
		/// <param name="stream">Data stream for writing operators.</param>
		/// <param name="color">Color containing color space and color data.</param>
        internal static void SetFillColor(MemoryStream stream, GARSALIX.Components.PDF4NET.Graphics.PDFColor color)
		{
			// As with the stroke color, the line is whatever ToNonstrokePatternString returns, and
			// nothing is added to it.
			string content = string.Format( System.Globalization.CultureInfo.InvariantCulture, "{0}\n",
				color.ToNonstrokePatternString() );
			byte[] buffer = System.Text.Encoding.ASCII.GetBytes( content );
			stream.Write( buffer, 0, buffer.Length );
		}
        #endregion

        #region Painting
		/// <summary>
		/// Strokes the specified path.
		/// </summary>
		/// <param name="stream">Data stream for writing operators.</param>
        internal static void Stroke(MemoryStream stream)
        {
            // The operator is fixed, so its bytes are built directly instead of formatted; S
            // strokes the current path and ends it.
            byte[] buffer = new byte[] { (byte)'S', (byte)'\n' };
			stream.Write( buffer, 0, buffer.Length );
		}

		/// <summary>
		/// Fills the specified path.
		/// </summary>
		/// <param name="stream">Data stream for writing operators.</param>
        internal static void Fill(MemoryStream stream)
        {
            // f fills with the nonzero winding rule and ends the path, closing any open subpath
            // implicitly for the fill.
            byte[] buffer = new byte[] { (byte)'f', (byte)'\n' };
			stream.Write( buffer, 0, buffer.Length );
		}

		/// <summary>
		/// eoFills the specified path.
		/// </summary>
		/// <param name="stream">Data stream for writing operators.</param>
        internal static void EoFill(MemoryStream stream)
        {
            // f* fills with the even-odd rule, so areas covered an even number of times stay
            // unpainted.
            byte[] buffer = new byte[] { (byte)'f', (byte)'*', (byte)'\n' }; 
			stream.Write( buffer, 0, buffer.Length );
		}

		/// <summary>
		/// Fills and strokes the specified path.
		/// </summary>
		/// <param name="stream">Data stream for writing operators.</param>
        internal static void FillStroke(MemoryStream stream)
        {
            // B fills with the nonzero rule and then strokes the same path, all in one operator.
            byte[] buffer = new byte[] { (byte)'B', (byte)'\n' };
			stream.Write( buffer, 0, buffer.Length );
		}

		/// <summary>
		/// eoFills and strokes the specified path.
		/// </summary>
		/// <param name="stream">Data stream for writing operators.</param>
        internal static void EoFillStroke(MemoryStream stream)
        {
            // B* fills with the even-odd rule and then strokes.
            byte[] buffer = new byte[] { (byte)'B', (byte)'*', (byte)'\n' };
			stream.Write( buffer, 0, buffer.Length );
		}

		/// <summary>
		/// Do not fill or stroke.
		/// </summary>
		/// <param name="stream">Data stream for writing operators.</param>
        internal static void EndPath(MemoryStream stream)
        {
            // n ends the path without painting it, which throws the path away.
            byte[] buffer = new byte[] { (byte)'n', (byte)'\n' };
			stream.Write( buffer, 0, buffer.Length );
		}
        #endregion

        #region Shading
		/// <summary>
		/// Paints a shading specified by passed resource name.
		/// </summary>
		/// <param name="stream">Data stream for writing operators.</param>
		/// <param name="sh">The name of a shading resource contained in the 
        /// "Shading" resource of the current object.</param>
        internal static void PaintShading(MemoryStream stream, string sh)
        {
            // sh paints the named shading over the current clipping region and neither needs nor
            // uses a path; the name is written verbatim.
            string content = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} sh\n", sh);
            byte[] array = System.Text.Encoding.ASCII.GetBytes(content);
            stream.Write(array, 0, array.Length);
        }
        #endregion
        #region ClosePath
		/// <summary>
		/// Closes specified path.
		/// </summary>
		/// <param name="stream">Data stream to be written to.</param>
        internal static void ClosePath(MemoryStream stream)
        {
            // h joins the current point to the start of the subpath with a straight segment. It
            // paints nothing, so a painting or clipping call still has to follow.
            byte[] array = new byte[] { (byte)'h', (byte)'\n' };
            stream.Write(array, 0, array.Length);
        }
        #endregion

        #region Path construction
		/// <summary>
		/// Moves the current point to <c>(x, y)</c>.
		/// </summary>
		/// <param name="stream">Data stream to be written to.</param>
		/// <param name="x">X-axis coordinate of destination location.</param>
		/// <param name="y">Y-axis coordinate of destination location.</param>
        internal static void MoveTo(MemoryStream stream, double x, double y)
        {
            // m starts a new subpath at (x, y). The other path-building calls continue from the
            // current point it sets.
            string content = string.Format( System.Globalization.CultureInfo.InvariantCulture,
				"{0:0.########} {1:0.########} m\n", x, y );
            byte[] array = System.Text.Encoding.ASCII.GetBytes( content );
            stream.Write( array, 0, array.Length );
        }

		/// <summary>
		/// Appends a stright line segment to the current path.
		/// </summary>
		/// <param name="stream">Data stream to be written to.</param>
		/// <param name="x">X-axis coordinate of destination location.</param>
		/// <param name="y">Y-axis coordinate of destination location.</param>
        internal static void LineTo(MemoryStream stream, double x, double y)
        {
            // l adds a straight segment from the current point, which must already exist, and
            // makes (x, y) the new current point.
            string content = string.Format( System.Globalization.CultureInfo.InvariantCulture,
				"{0:0.########} {1:0.########} l\n", x, y );
            byte[] array = System.Text.Encoding.ASCII.GetBytes( content );
            stream.Write( array, 0, array.Length );
		}

		/// <summary>
		/// Appends a curve segment to the current point using first and second endpoints.
		/// </summary>
		/// <param name="stream">Data stream to be written to.</param>
		/// <param name="x1">X-axis coordinate of first point.</param>
		/// <param name="y1">Y-axis coordinate of first point.</param>
		/// <param name="x2">X-axis coordinate of second point.</param>
		/// <param name="y2">Y-axis coordinate of second point.</param>
		/// <param name="x3">X-axis coordinate of destination point.</param>
		/// <param name="y3">Y-axis coordinate of destination point.</param>
        internal static void CurveTo(MemoryStream stream, double x1, double y1, double x2, double y2, double x3,
            double y3)
        {
            // c adds a cubic Bezier from the current point, with (x1, y1) and (x2, y2) as control
            // points and (x3, y3) as the endpoint.
            string content = string.Format( System.Globalization.CultureInfo.InvariantCulture,
				"{0:0.########} {1:0.########} {2:0.########} {3:0.########} {4:0.########} {5:0.########} c\n",
				x1, y1, x2, y2, x3, y3 );
            byte[] array = System.Text.Encoding.ASCII.GetBytes( content );
            stream.Write( array, 0, array.Length );
        }

		/// <summary>
		/// Appends a curve segment to the current point.
		/// </summary>
		/// <param name="stream">Data stream to be written to.</param>
		/// <param name="x1">X-axis coordinate of first point.</param>
		/// <param name="y1">Y-axis coordinate of first point.</param>
		/// <param name="x2">X-axis coordinate of second point.</param>
		/// <param name="y2">Y-axis coordinate of second point.</param>
        internal static void CurveToV(MemoryStream stream, double x1, double y1, double x2, double y2)
        {
            // v uses the current point as the first control point, so only the second control
            // point and the endpoint are passed.
            string content = string.Format( System.Globalization.CultureInfo.InvariantCulture,
				"{0:0.########} {1:0.########} {2:0.########} {3:0.########} v\n", x1, y1, x2, y2 );
            byte[] array = System.Text.Encoding.ASCII.GetBytes( content );
            stream.Write( array, 0, array.Length );
        }

		/// <summary>
		/// Appends a curve segment to the current point using second and third points.
		/// </summary>
		/// <param name="stream">Data stream to be written to.</param>
		/// <param name="x1">X-axis coordinate of second point.</param>
		/// <param name="y1">Y-axis coordinate of second point.</param>
		/// <param name="x2">X-axis coordinate of third point.</param>
		/// <param name="y2">Y-axis coordinate of third point.</param>
        internal static void CurveToY(MemoryStream stream, double x1, double y1, double x2, double y2)
        {
            // y uses the endpoint (x2, y2) as the second control point, which leaves (x1, y1) as
            // the only explicit control point.
            string content = string.Format( System.Globalization.CultureInfo.InvariantCulture,
				"{0:0.########} {1:0.########} {2:0.########} {3:0.########} y\n", x1, y1, x2, y2 );
            byte[] array = System.Text.Encoding.ASCII.GetBytes( content );
            stream.Write( array, 0, array.Length );
		}
        #endregion

        #region Shapes
		/// <summary>
		/// Creates a line from <c>(x1, y1)</c> to <c>(x2, y2)</c>.
		/// </summary>
		/// <param name="stream">Data stream for writing operators.</param>
		/// <param name="x1">X-axis coordinate of first destination location.</param>
		/// <param name="y1">Y-axis coordinate of first destination location.</param>
		/// <param name="x2">X-axis coordinate of second destination location.</param>
		/// <param name="y2">Y-axis coordinate of second destination location.</param>
        internal static void Line(MemoryStream stream, double x1, double y1, double x2, double y2)
        {
			// begin path
			MoveTo( stream, x1, y1 );
			// draw line
            LineTo(stream, x2, y2);
        }

		/// <summary>
		/// Creates a rectangle from <c>(x, y)</c> to <c>(x + width, y + height)</c>, rotated around <c>(x, y)</c>.
		/// </summary>
		/// <param name="stream">Data stream for writing operators.</param>
		/// <param name="x">X-axis coordinate of first destination location.</param>
		/// <param name="y">Y-axis coordinate of first destination location.</param>
		/// <param name="width">Width of rectangle.</param>
		/// <param name="height">Height of rectangle.</param>
		/// <param name="r">Rotation angle.</param>
        internal static void Rectangle(MemoryStream stream, double x, double y, double width,
            double height, double r)
        {
            // (x, y) is the rotation pivot and maps to itself, so only the other three corners go
            // through Transform.
            double x1, y1, x2, y2, x3, y3;

            // rotate corners
            Transform(x, y, x + width, y, r, out x1, out y1);
            // Example with r = 90: the corner (x + width, y + height) moves to (x + height, y -
            // width).
            Transform(x, y, x + width, y + height, r, out x2, out y2);
            Transform(x, y, x, y + height, r, out x3, out y3);

			// begin path
			MoveTo( stream, x, y );
			// first segment
            LineTo(stream, x1, y1);
			// second segment
            LineTo(stream, x2, y2);
			// third segment
            LineTo(stream, x3, y3);
			// close segment
            ClosePath(stream);
        }

		/// <summary>
		/// Creates a rounded rectangle specified by passed parameters.
		/// </summary>
        /// <param name="stream">Data stream for writing operators.</param>
		/// <param name="x">X-axis coordinate of first destination location.</param>
		/// <param name="y">Y-axis coordinate of first destination location.</param>
		/// <param name="width">Width of rectangle.</param>
		/// <param name="height">Height of rectangle.</param>
		/// <param name="xelli">Width of ellipse used to round corners.</param>
		/// <param name="yelli">Height of ellipse used to round corners.</param>
		/// <param name="r">Rotation angle.</param>
        internal static void RoundedRectangle(MemoryStream stream, double x, double y, double width,
            double height, double xelli, double yelli, double r)
        {
            // Corners 0 to 3 are (x, y), (x + width, y), (x + width, y + height) and (x, y +
            // height), in that order.
            double x0 = x;
            double y0 = y;
            double x1 = x + width;
            double y1 = y;
            double x2 = x + width;
            double y2 = y + height;
            double x3 = x;
            double y3 = y + height;
            // Each edge is shortened at both ends by half the ellipse size, and cx0..cx7 mark
            // where the straight edges meet the corner curves. Example: x = y = 0, width 100,
            // height 50, xelli 20, yelli 10 gives a top edge from 10 to 90 and a right edge from 5
            // to 45.
            double cx0 = x0 + xelli / 2;     // start of first edge
            double cy0 = y0;
            double cx1 = x1 - xelli / 2;     // end of first edge
            double cy1 = y1;
            double cx2 = x1;
            double cy2 = y1 + yelli / 2;
            double cx3 = x2;
            double cy3 = y2 - yelli / 2;
            double cx4 = x2 - xelli / 2;
            double cy4 = y2;
            double cx5 = x3 + xelli / 2;
            double cy5 = y3;
            double cx6 = x3;
            double cy6 = y3 - yelli / 2;
            double cx7 = x0;
            double cy7 = y0 + yelli / 2;

            // rotate points
            Transform(x, y, x1, y1, r, out x1, out y1);
            Transform(x, y, x2, y2, r, out x2, out y2);
            Transform(x, y, x3, y3, r, out x3, out y3);
            Transform(x, y, cx0, cy0, r, out cx0, out cy0);
            Transform(x, y, cx1, cy1, r, out cx1, out cy1);
            Transform(x, y, cx2, cy2, r, out cx2, out cy2);
            Transform(x, y, cx3, cy3, r, out cx3, out cy3);
            Transform(x, y, cx4, cy4, r, out cx4, out cy4);
            Transform(x, y, cx5, cy5, r, out cx5, out cy5);
            Transform(x, y, cx6, cy6, r, out cx6, out cy6);
            Transform(x, y, cx7, cy7, r, out cx7, out cy7);

            // The outline visits corners 1, 2, 3 and 0 in turn. Each CurveToY uses the skipped
            // corner as its only control point, so each rounding bends toward its corner.
            MoveTo(stream, cx0, cy0);
            LineTo(stream, cx1, cy1);
            CurveToY(stream, x1, y1, cx2, cy2);
            LineTo(stream, cx3, cy3);
            CurveToY(stream, x2, y2, cx4, cy4);
            LineTo(stream, cx5, cy5);
            CurveToY(stream, x3, y3, cx6, cy6);
            LineTo(stream, cx7, cy7);
            // The last curve ends at (cx0, cy0), the starting point, so the outline closes
            // geometrically without writing h.
            CurveToY(stream, x0, y0, cx0, cy0);
        }
        #endregion

        #region Ellipse
        /// <summary>
        /// Writes an ellipse path.
        /// </summary>
        /// <param name="stream">Data stream for writing operators.</param>
        /// <param name="x">X-axis coordinate of bounding rectangle.</param>
        /// <param name="y">Y-axis coordinate of bounding rectangle.</param>
        /// <param name="width">Width of ellipse.</param>
        /// <param name="height">Height of ellipse.</param>
        /// <param name="r">Rotation angle.</param>
        internal static void Ellipse(MemoryStream stream, double x, double y, double width, 
            double height, double r)
        {
            // Control-arm length as a fraction of the radius for a quarter-ellipse cubic. It
            // equals 4/3·tan(22.5°) ≈ 0.5523, the same value Arc computes as k for a 90° segment.
            double kappa = 0.5523;
            double rx = width / 2;
            double ry = height / 2;

            // Thirteen points: the start at the middle of the right side, then three per quarter
            // (two controls and an end). The quarters pass through (x + rx, y + height), (x, y +
            // ry), (x + rx, y) and back to the start.
            double[] points = new double[]
            {
                x + width, y + ry,
                x + width, y + ry + kappa * ry,
                x + rx + kappa * rx, y + height,
                x + rx, y + height,
                x + rx - kappa * rx, y + height,
                x, y + ry + kappa * ry,
                x, y + ry,
                x, y + ry - kappa * ry,
                x + rx - kappa * rx, y,
                x + rx, y,
                x + rx + kappa * rx, y,
                x + width, y + ry - kappa * ry,
                x + width, y + ry
            };

            // rotate points
            for (int i = 0; i < points.Length; i += 2)
            {
                // Rotation is around (x, y), the corner of the bounding box and not the centre, so
                // a rotated ellipse swings around that corner. Each element is read by value and
                // then overwritten in place.
                Transform(x, y, points[i], points[i + 1], r, out points[i], out points[i + 1]);
            }

            // The loop runs with i = 2, 8, 14 and 20 for four curves; the last one ends on the
            // start point, and no h is written.
            MoveTo(stream, points[0], points[1]);
            for (int i = 2; i < points.Length; i += 6)
            {
                CurveTo(stream, points[i], points[i + 1], points[i + 2], points[i + 3],
                    points[i + 4], points[i + 5]);
            }
        }

        #endregion

        #region Arc
        /// <summary>
        /// Writes an arc path.
        /// </summary>
        /// <param name="stream">Data stream for writing operators.</param>
        /// <param name="x1">X-axis coordinate of first destination location.</param>
        /// <param name="y1">Y-axis coordinate of first destination location.</param>
        /// <param name="width">Width of ellipse.</param>
        /// <param name="height">Height of ellipse.</param>
        /// <param name="stAngle">Start angle.</param>
        /// <param name="sweepAngle">Sweep angle.</param>
        /// <param name="type">Arc type</param>
        internal static void Arc(MemoryStream stream, double x1, double y1, double width,
            double height, double stAngle, double sweepAngle, int type)
        {
            
            // n is the number of cubic segments, each covering at most 90°. Example: a sweep of
            // 200 gives Ceiling(2.22) = 3 segments of 66.67°, 90 or -90 gives 1, and -270 gives 3
            // segments of -90°.
            int n;

            // determine whether we need to split arc to several parts
            if ( System.Math.Abs( sweepAngle ) <= 90.0 )
            {
                n = 1;
            }
            else
            {
                n = (int) System.Math.Ceiling( System.Math.Abs( sweepAngle ) / 90.0 );
            }

            // The sign is kept, so a negative sweep produces negative steps.
            double sweepAngle1 = sweepAngle / n;

            // start point of arc
            double x0 = x1 + width / 2;
            // (x0, y0) is the centre of the ellipse bounded by (x1, y1, width, height), not a
            // point on the arc.
            double y0 = y1 + height / 2;
            double rx = width / 2;
            double ry = height / 2;

            // Half of the segment angle in radians, computed as degrees·π/360.
            double w = sweepAngle1 * System.Math.PI / 360;
            // k = 4/3·(1 - cos w)/sin w = 4/3·tan(segment/4) is the control-arm length relative to
            // the radius; for a 90° segment, w = 45° and k ≈ 0.5523. Abs keeps k positive, and the
            // two branches below supply the sign for each sweep direction.
            double k = System.Math.Abs( 4.0 * (1.0 - System.Math.Cos( w )) / System.Math.Sin( w ) / 3.0 );

            // Only the first segment writes the start of the path; each later segment continues
            // from the previous end point.
            bool first = true;

            // do arcs sequentially
            for (int i = 0; i < n; ++i)
            {
                // start point
                double stAng = stAngle + i * sweepAngle1;
                // Segment i runs from stAngle + i·step to stAngle + (i + 1)·step, converted to
                // radians. Both ends are computed from i, so rounding errors do not build up
                // across segments.
                stAng = stAng * System.Math.PI / 180.0;

                double endAng = stAngle + (i + 1) * sweepAngle1;
                endAng = endAng * System.Math.PI / 180.0;

                // Arc points are (x0 + rx·cos a, y0 - ry·sin a); subtracting y makes positive
                // angles head toward smaller y, as in Transform.
                double c1 = System.Math.Cos( stAng );
                double c2 = System.Math.Cos( endAng );
                double s1 = System.Math.Sin( stAng );
                double s2 = System.Math.Sin( endAng );

                double[] pointcoords = null;

                // Control points step from each end along the tangent by k times the radius.
                // Example for 0° to 90° with rx = ry = 1 about (0, 0): start (1, 0), controls (1,
                // -k) and (k, -1), end (0, -1).
                if (sweepAngle1 > 0)
                {
                    pointcoords = new double[]
                    {
                        x0 + rx * c1,
                        y0 - ry * s1,
                        x0 + rx * (c1 - k * s1),
                        y0 - ry * (s1 + k * c1),
                        x0 + rx * (c2 + k * s2),
                        y0 - ry * (s2 - k * c2),
                        x0 + rx * c2,
                        y0 - ry * s2 
                    };
                }
                else
                {
                    // For a negative sweep the tangent is reversed, so every k term changes sign.
                    pointcoords = new double[]
                    {
                        x0 + rx * c1,
                        y0 - ry * s1,
                        x0 + rx * (c1 + k * s1),
                        y0 - ry * (s1 - k * c1),
                        x0 + rx * (c2 - k * s2),
                        y0 - ry * (s2 + k * c2),
                        x0 + rx * c2,
                        y0 - ry * s2 
                    };
                }

                // The path start depends on type. Types 0 and 2 begin at the arc's first point;
                // type 1 begins at the centre and draws a line to it.
                if (first)
                {
                    // Any other type writes no m, so the first curve continues from whatever
                    // current point already exists.
                    switch (type)
                    {
                        case 0: 
                        case 2:                         
                            MoveTo(stream, pointcoords[0], pointcoords[1]);
                            break;
                        case 1:
                            MoveTo( stream, x0, y0 );
                            LineTo(stream, pointcoords[0], pointcoords[1]);
                            break;      
                    }
                    first = false;
                }

                // Each curve starts implicitly at the current point, which is the previous
                // segment's end.
                CurveTo( stream, pointcoords[2], pointcoords[3], pointcoords[4], pointcoords[5],
                    pointcoords[6], pointcoords[7] );
            }

            // Type 1 closes back to the centre, giving a pie-slice outline. Type 2 closes straight
            // from the arc's end to its start, giving a chord. Type 0 stays open.
            if (type == 1 || type == 2)
            {
                ClosePath(stream);
            }
        }

        /// <summary>
        /// Writes a bezier curve path.
        /// </summary>
        /// <param name="stream">Data stream for writing operators.</param>
        /// <param name="x1">X-axis coordinate of starting point.</param>
        /// <param name="y1">Y-axis coordinate of starting point.</param>
        /// <param name="cx1">X-axis coordinate of first control point.</param>
        /// <param name="cy1">Y-axis coordinate of first control point.</param>
        /// <param name="cx2">X-axis coordinate of second control point.</param>
        /// <param name="cy2">Y-axis coordinate of second control point.</param>
        /// <param name="x2">X-axis coordinate of destination point.</param>
        /// <param name="y2">Y-axis coordinate of destination point.</param>
        internal static void Bezier(MemoryStream stream, double x1, double y1, double cx1, double cy1,
            double cx2, double cy2, double x2, double y2)
        {
            // Writes a single open cubic starting at (x1, y1); unlike the array overload, it
            // writes no h.
            MoveTo( stream, x1, y1 );
            CurveTo( stream, cx1, cy1, cx2, cy2, x2, y2 );
        }
        #endregion
        #region Lines
		/// <summary>
		/// Creates a closed line outlining a mixed group of bezier curves.
		/// </summary>
		/// <param name="stream">Data stream for writing operators.</param>
		/// <param name="points">Group of bezier curves.</param>
        internal static void Bezier(MemoryStream stream, double[] points)
        {
            // set the current point
            MoveTo(stream, points[0], points[1]);
	        
            // Expects 2 + 6·k values: a start point, then k groups of control, control and end.
            // Other lengths make the last partial group read past the end and throw
            // IndexOutOfRangeException, and an empty or null array already fails at the MoveTo.
            for (int i = 2; i < points.Length; i += 6)
            {
                // curve segment
                CurveTo(stream, points[i], points[i + 1], points[i + 2],
                    points[i + 3], points[i + 4], points[i + 5]);
            }
			// end path
            ClosePath(stream);
        }

		/// <summary>
		/// Creates a closed line outlining a series of contiguous line segments.
		/// </summary>
		/// <param name="stream">Data stream for writing operators.</param>
		/// <param name="points">Array of points in the form <c>(x[0], y[0], x[1], y[1]... x[n], y[n])</c>.</param>
        internal static void Polygon(MemoryStream stream, double[] points)
        {
			// set the current point
            MoveTo(stream, points[0], points[1]);
			
            // Each pair after the first adds a straight segment, and h closes back to the first
            // point, so the last point need not repeat it. An odd count throws when points[i + 1]
            // is read. Example: {0,0, 10,0, 10,10} writes m, two l and h, forming a triangle.
            for (int i = 2; i < points.Length; i += 2)
            {
				// line section
                LineTo(stream, points[i], points[i + 1]);
            }
			// end path
            ClosePath(stream);
        }

		/// <summary>
		/// Creates closed lines outlining series of contiguous line segments.
		/// </summary>
		/// <param name="stream">Data stream for writing operators.</param>
		/// <param name="arrays">
		/// Group of line segments arrays. Each array consists of pairs <c>(x[i], y[i])</c>.
		/// </param>
        internal static void Polygon(MemoryStream stream, double[][] arrays)
        {
            // Each array becomes its own closed subpath within a single path, so a later fill or
            // clip treats them together; with f* or W*, an inner polygon cuts a hole in an outer
            // one.
            for (int i = 0; i < arrays.Length; ++i)
            {
                Polygon(stream, arrays[i]);
            }
        }
        #endregion

        #region Images
        /// <summary>
        /// Draws an image XObject.
        /// </summary>
        /// <param name="stream">Data stream for writing operators.</param>
        /// <param name="image">Resource name of the image.</param>
        /// <param name="x">X-axis coordinate of the image.</param>
        /// <param name="y">Y-axis coordinate of the image.</param>
        /// <param name="width">Width of the image.</param>
        /// <param name="height">Height of the image.</param>
        /// <param name="r">Rotation angle.</param>
        /// <param name="scaleX">Horizontal scale.</param>
        /// <param name="scaleY">Vertical scale.</param>
        /// <param name="flipY">-1 to flip vertically, otherwise 1.</param>
        /// <param name="flipX">-1 to flip horizontally, otherwise 1.</param>
        internal static void DrawImage(MemoryStream stream, string image, double x, double y,
            double width, double height, double r, double scaleX, double scaleY, int flipY, int flipX)
        {
            // After the negation, the cm rotation below turns points in the same direction as
            // Transform: (1, 0) maps to (cos r, -sin r) for the original r.
            r = -r;

			double sin_phase = Math.Sin(Math.PI * r / 180d);
			double cos_phase = Math.Cos(Math.PI * r / 180d);
			// The default origin is the corner (x, y + height) rotated by the original r around
			// (x, y), the same point Transform(x, y, x, y + height, r) gives. Example: r = 90
			// gives (x + height, y).
			double finalX = x - height * sin_phase;
			double finalY = y + height * cos_phase;

            // Flips move the origin to another corner: both flips use (x + width, y), a vertical
            // flip alone keeps (x, y), and a horizontal flip alone uses (x + width, y + height).
            // Passing -r undoes the negation above.
            if (flipY == -1 && flipX == -1)
            {
                Transform(x, y, x + width, y, -r, out finalX, out finalY);
            }
            else if (flipY == -1)
            {
                finalX = x;
                finalY = y;
            }
            else if (flipX == -1)
            {
                Transform(x, y, x + width, y + height, -r, out finalX, out finalY);            
            }

			// The first cm rotates and places the origin, and the second scales and applies the
			// flips; with flipY = 1 the y scale is -scaleY. q and Q keep both matrices from
			// affecting later drawing, and values like cos 90° ≈ 6e-17 are written as 0 under the
			// eight-decimal format.
			string content = string.Format( System.Globalization.CultureInfo.InvariantCulture,
				"q\n{0:0.########} {1:0.########} {2:0.########} {3:0.########} {4:0.########} {5:0.########} cm\n{6:0.########} 0 0 {7:0.########} 0 0 cm\n{8} Do\nQ\n",
				cos_phase, sin_phase, -sin_phase, cos_phase, finalX, finalY, scaleX * flipX, -scaleY * flipY, image);

			byte[] buffer = System.Text.Encoding.ASCII.GetBytes( content );
			stream.Write( buffer, 0, buffer.Length );
        }

        /// <summary>
        /// Writes a complete text object.
        /// </summary>
        /// <param name="stream">Data stream for writing operators.</param>
        /// <param name="text">Array of text operands and spacing specifier.</param>
        /// <param name="font">Name of the font.</param>
        /// <param name="fontSize">Font size.</param>
        /// <param name="renderMode">Text rendering mode.</param>
        /// <param name="x">X-axis location of the text.</param>
        /// <param name="y">Y-axis location of the text.</param>
        /// <param name="r">Rotation angle.</param>
        /// <param name="flipY">-1 to flip vertically, otherwise 1.</param>
        /// <param name="flipX">-1 to flip horizontally, otherwise 1.</param>
        internal static void DrawText(MemoryStream stream, byte[] text, string font, double fontSize,
            int renderMode, double x, double y, double r, int flipY, int flipX)
        {
            // Order matters: BT opens the text object and sets Tm and Tr, Tf has to come before TJ
            // because showing text needs a current font, and ET closes the object.
            BeginText(stream, renderMode, x, y, r, flipY, flipX);

            SetFont(stream, font, fontSize);

            ShowText(stream, text);

            EndText(stream);
        }
        #endregion

        #region Text
        /// <summary>
        /// Marks the beginning of text.
        /// </summary>
        /// <param name="stream">Data stream to be written to.</param>
        /// <param name="renderMode">Text rendering mode.</param>
        /// <param name="posFontX">X-axis location of the beginning of the string.</param>
        /// <param name="posFontY">Y-axis location of the beginning of the string.</param>
        /// <param name="r">Rotation angle.</param>
        /// <param name="flipY">-1 to flip vertically, otherwise 1.</param>
        /// <param name="flipX">-1 to flip horizontally, otherwise 1.</param>
		internal static void BeginText(MemoryStream stream, int renderMode, double posFontX, double posFontY, 
            double r, int flipY, int flipX)
        {
			// Uses the same negation as DrawImage, so text turns in the same direction as rotated
			// shapes and images.
			r = -r;
	    	double sin_r = System.Math.Sin(Math.PI * r / 180d);
	        double cos_r = System.Math.Cos(Math.PI * r / 180d);
			// Tm replaces the text matrix instead of concatenating with it. With r = 0 and no
			// flips it is 1 0 0 -1 X Y, which mirrors text space in y. flipX scales the first pair
			// (a, b) and flipY the second pair (c, d), and the render mode is written as a plain
			// integer.
			string content = string.Format( System.Globalization.CultureInfo.InvariantCulture,
				"BT\n{0:0.########} {1:0.########} {2:0.########} {3:0.########} {4:0.########} {5:0.########} Tm\n{6} Tr\n",
				cos_r * flipX, sin_r * flipX, sin_r * flipY, -cos_r * flipY, posFontX, posFontY, renderMode );
			byte[] buffer = System.Text.Encoding.ASCII.GetBytes( content );
			stream.Write( buffer, 0, buffer.Length );
		}

		/// <summary>
		/// Sets a show text operator that positions text.
		/// </summary>
		/// <param name="stream">Data stream to be written to.</param>
		/// <param name="text">Array of text operands and spacing specifier.</param>
	    internal static void ShowText(MemoryStream stream, byte[] text)
		{
			// The bytes are copied unchanged between "[" and "] TJ", so they must already be valid
			// TJ operands (escaped strings plus numeric adjustments); nothing here escapes them.
			// Call this between BeginText and EndText, after a font is set.
			byte[] buffer1 = new byte[] { (byte)'[' };
			stream.Write( buffer1, 0, buffer1.Length );
			stream.Write( text, 0, text.Length );
			byte[] buffer2 = new byte[] { (byte)']', (byte)' ', (byte)'T', (byte)'J', (byte)'\n' };
			stream.Write( buffer2, 0, buffer2.Length );
		}
        #endregion

		/// <summary>
		/// Sets the word spacing.
		/// </summary>
		/// <param name="stream">Data stream to be written to.</param>
		/// <param name="spacing">Spacing value.</param>
        internal static void SetSpacing(MemoryStream stream, double spacing)
        {
            // Writes the same Tw operator as SetWordSpacing.
            string content = string.Format( System.Globalization.CultureInfo.InvariantCulture,
				"{0:0.########} Tw\n", spacing );
            byte[] array = System.Text.Encoding.ASCII.GetBytes( content );
            stream.Write( array, 0, array.Length );
        }

		/// <summary>
		/// Moves to the start of the next line offset from the start of the current line.
		/// </summary>
		/// <param name="stream">Data stream to be written to.</param>
		/// <param name="x">X-axis offset.</param>
		/// <param name="y">Y-axis offset.</param>
        internal static void MoveTextPosition(MemoryStream stream, double x, double y)
        {
            // Td offsets from the start of the current line in text space, so the rotation and
            // flips set in BeginText also apply to the offset; it is valid only inside BT/ET.
            string content = string.Format( System.Globalization.CultureInfo.InvariantCulture,
				"{0:0.########} {1:0.########} Td\n", x, y );
            byte[] array = System.Text.Encoding.ASCII.GetBytes( content );
            stream.Write( array, 0, array.Length );
        }

		/// <summary>
		/// Sets the text font.
		/// </summary>
		/// <param name="stream">Data stream to be written to.</param>
		/// <param name="font">Name of the font.</param>
		/// <param name="size">Font size.</param>
        internal static void SetFont(MemoryStream stream, string font, double size)
        {
            // The font name is written verbatim before the size, so it must be a key in the
            // current font resources.
            string content = string.Format( System.Globalization.CultureInfo.InvariantCulture,
				"{0} {1:0.########} Tf\n", font, size );
            byte[] array = System.Text.Encoding.ASCII.GetBytes( content );
            stream.Write( array, 0, array.Length );
        }

		/// <summary>
		/// Marks the end of text.
		/// </summary>
		/// <param name="stream">Data stream to be written to.</param>
        internal static void EndText(MemoryStream stream)
        {
            // ET ends the text object; the text matrix set by Tm does not last beyond it.
            byte[] array = System.Text.Encoding.ASCII.GetBytes("ET\n");
            stream.Write(array, 0, array.Length);
        }

        #region Text spacing
		/// <summary>
		/// Sets the char spacing.
		/// </summary>
		/// <param name="stream">Data stream to be written to.</param>
		/// <param name="spacing">Spacing value.</param>
        internal static void SetCharSpacing(MemoryStream stream, double spacing)
        {
            // Tc adds the spacing after every glyph, in unscaled text-space units; 0 is the
            // default.
            string content = string.Format( System.Globalization.CultureInfo.InvariantCulture,
				"{0:0.########} Tc\n", spacing );
            byte[] array = System.Text.Encoding.ASCII.GetBytes( content );
            stream.Write( array, 0, array.Length );
        }

		/// <summary>
		/// Sets the word spacing.
		/// </summary>
		/// <param name="stream">Data stream to be written to.</param>
        /// <param name="spacing">Spacing value.</param>
        internal static void SetWordSpacing(MemoryStream stream, double spacing)
        {
            // Tw adds the spacing only at single-byte space characters (code 32).
            string content = string.Format( System.Globalization.CultureInfo.InvariantCulture,
				"{0:0.########} Tw\n", spacing );
            byte[] array = System.Text.Encoding.ASCII.GetBytes( content );
            stream.Write( array, 0, array.Length );
        }

		/// <summary>
		/// Sets the horizontal scaling.
		/// </summary>
		/// <param name="stream">Data stream to be written to.</param>
        /// <param name="spacing">Scaling value.</param>
        internal static void SetHorizontalScaling(MemoryStream stream, double spacing)
        {
            // Tz is a percentage of the normal width, so 100 leaves glyphs unchanged and 50 halves
            // them horizontally.
            string content = string.Format( System.Globalization.CultureInfo.InvariantCulture,
				"{0:0.########} Tz\n", spacing );
            byte[] array = System.Text.Encoding.ASCII.GetBytes( content );
            stream.Write( array, 0, array.Length );
		}
        #endregion
	}
}
