/*
 * Draws and measures for an IPainter through GDI+: text, fills, lines, outlines, images, theme
 * parts, nine-slice bitmaps, transforms and clipping. It uses two Graphics objects. _dcGraphics is
 * built from the base class's contextHandle in the constructor and is used only to measure text.
 * _graphics comes from SetGraphics and does all drawing, so SetGraphics must run before any
 * drawing call. Pens and brushes come from the base class's colour-keyed caches and are chosen
 * through the Set* overrides. Each explicit IPainter member forwards to a public method, most of
 * them virtual, so subclasses can change behaviour. TrialTracker is a separate class whose
 * Initialize does nothing.
 */
using System;
using VelneNo.Common;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace VelneNo.Common
{
	/// <summary>
	/// This painter uses GDI+ (via System.Drawing.Graphics) for its drawing operations
	/// </summary>
	internal class GdiPainter : PainterBase, IPainter
	{
		// Windows-specific stuff
		Graphics	_graphics;
		/// <summary>
		/// Made once from the base class device-context handle; it measures text even while
		/// _graphics is unset, and it is released and disposed in DisposeHdc.
		/// </summary>
		Graphics	_dcGraphics ;
		Brush		_bkgroundBrush;
		Brush		_foregroundBrush;
		Pen			_backgroundPen;
		/// <summary>
		/// Set by SetScale so that ResetOrigin replaces the transform only when SetScale actually
		/// changed it.
		/// </summary>
		bool		_haveDoneTransform = false;

		public GdiPainter() : base()
		{
			// contextHandle is already set here because the base constructor runs before this
			// body.
			_dcGraphics = Graphics.FromHdc(contextHandle);
		}

		protected override void DisposeHdc()
		{	
			// The handle is released before its Graphics is disposed, and the finally block makes
			// sure the base cleanup still runs if either step throws.
			try
			{	_dcGraphics.ReleaseHdc(contextHandle);
				_dcGraphics.Dispose();

			}
			finally
			{	base.DisposeHdc();
			}
		}

		/// <summary>
		/// Every cached value is cast to Pen, so the pen cache must hold only Pen objects, such as
		/// those made by CreatePen.
		/// </summary>
		protected override void DisposePens()
		{	foreach (System.Collections.DictionaryEntry entry in GetPenCache())
			{	((Pen)entry.Value).Dispose();
			}

			base.DisposePens();
		}

		/// <summary>
		/// Every cached value is cast to Brush; CreateBrush makes SolidBrush objects, which satisfy
		/// this cast.
		/// </summary>
		protected override void DisposeBrushes()
		{	foreach (System.Collections.DictionaryEntry entry in GetBrushCache())
			{	((Brush)entry.Value).Dispose();
			}

			base.DisposeBrushes();
		}

		protected override object CreatePen(Color aColor)
		{   return new Pen(aColor);
		}

		protected override object CreateBrush(Color aColor)
		{   return new SolidBrush(aColor);
		}

		/// <summary>
		/// aOpaque is not used by GDI+ pens; the cached pen becomes the one used by DrawLine,
		/// DrawEllipse and DrawBorder3DWithPad.
		/// </summary>
		protected override void SetPen(Color aColor, bool aOpaque)
		{	_backgroundPen = (Pen)GetPen(aColor);
		}

		/// <summary>
		/// The chosen brush fills for FillRectXywh and FillPolygonInColor and paints the background
		/// when DrawTextAtFull is asked to invert.
		/// </summary>
		protected override void SetFillBrush(Color aColor, bool aOpaque)
		{	_bkgroundBrush = (Brush)GetSolidBrush(aColor);
		}
	    /// <summary>
	    /// This brush colours the glyphs drawn by DrawTextAtFull and DrawBorder3D.
	    /// </summary>
	    protected override void SetTextBrush(Color aColor)
		{	_foregroundBrush = (Brush)GetSolidBrush(aColor);
		}	

		/// <summary>
		/// A subclass can return true to estimate widths from the average character width in
		/// TextMetrics instead of calling GDI+.
		/// </summary>
		protected virtual bool ShouldMeasureByLength()
		{   return false;
		}
			
		public int MeasureText( string s)
		{   return MeasureTextSpan(s, 0, -1);  // stringLength==-1 indicates measure the entire string
		}

		int IPainter.MeasureText(string s)
		{	return MeasureText(s);
		}

		/// <summary>
		/// int.MaxValue is passed straight back as an unbounded width, and a null string measures
		/// 0. A length of -1 means the rest of the string: for "hello" with start 1, it measures
		/// "ello". The measured float width is truncated to int.
		/// </summary>
		public int MeasureTextSpan( string s, int start, int stringLength)
		{   if (stringLength==int.MaxValue)
			{	return int.MaxValue;
			}
			if (s==null)
			{	return 0;
			}

			if ((stringLength==-1))
			{	stringLength = s.Length - start;
			}
			// Fixed-width estimate: 4 characters with an average width of 7 give 28.
			if( (ShouldMeasureByLength()) && (TextMetrics != null))
			{	return stringLength * TextMetrics.GetAveCharWidth();
			}

			// Windows sets "nowrap" as a global flag...and sometimes we don't want that flag, so we need to turn it off here.
			System.Drawing.StringFormatFlags originalFlags = StringFormatter.FormatFlags;

			string stringSegment = s.Substring(start, stringLength);
			// NoWrap is cleared only for this measurement; the saved flags are put back below.
			StringFormatter.FormatFlags &= ~StringFormatFlags.NoWrap;
			// Measuring on _dcGraphics rather than _graphics lets callers measure before
			// SetGraphics or after ClearGraphics.
			SizeF measuredSize = _dcGraphics.MeasureString(stringSegment, this.Font, new PointF(0,0), StringFormatter);
			int retVal =	(int)measuredSize.Width;

			StringFormatter.FormatFlags = originalFlags;

			return retVal;
		}

		int IPainter.MeasureTextSpan(string s, int start, int stringLength)
		{	return MeasureTextSpan(s, start, stringLength);
		}

		/// <summary>
		/// Measures from position 0 to the end of s, with startIndex used as the width budget.
		/// </summary>
		int IPainter.MeasureTextFit(string s, int startIndex, out int numCharsMeasured, bool quitIfFull)
		{	return ((IPainter)this).MeasureTextFit(s, 0, -1, startIndex, out numCharsMeasured, quitIfFull);
		}

		// if string s will fit between start & start + stringLength, we'll return (roughly) (startIndex - start)
		// otherwise we'll return the width of the maximal string we can accomodate.
		int IPainter.MeasureTextFit(string s, int start, int stringLength, int startIndex, out int numCharsMeasured)
		{	return ((IPainter)this).MeasureTextFit(s, start, stringLength, startIndex, out numCharsMeasured, true);
		}

		/// <summary>
		/// startIndex is a width budget. Each character's width is subtracted from it until it goes
		/// negative. With quitIfFull false, a character that overflows by less than half its own
		/// width still counts. Example: budget 10 and widths 6 and 6 leave 4, then -2. Since -2 is
		/// not &lt;= -3, the count is 2; with quitIfFull true it is 1. A budget &lt;= 0 or a null
		/// string gives 0.
		/// </summary>
		int IPainter.MeasureTextFit(string s, int start, int stringLength, int startIndex, out int numCharsMeasured, bool quitIfFull)
		{	numCharsMeasured = 0;

			if ((s==null) || (startIndex <= 0))
			{	return 0;
			}
			if (stringLength == -1)
			{	stringLength = s.Length - start;
			}

			for (int pos = start; pos < start + stringLength; ++pos)
			{  
				int charWidth = this.MeasureRepeatedChar(s[ pos], 1);
				startIndex -= charWidth;
				if (startIndex < 0)
				{  if ((quitIfFull==true) || (startIndex <= (-charWidth)/2))
					break;					// no more room -- we're done
				   ++numCharsMeasured;
				   break;
				}
				++numCharsMeasured;
			}
			
			// The counted span is measured again as a whole string, so the result can differ from
			// the sum of the single-character widths.
			return this.MeasureTextSpan(s, start, numCharsMeasured);
		}

		/// <summary>
		/// A count of zero or less is treated as one character.
		/// </summary>
		public int MeasureRepeatedChar( char c,  int charCount)
		{	return MeasureText(new string(c, (charCount <= 0 ? 1 : charCount)));
		}

		int IPainter.MeasureRepeatedChar(char c, int charCount)
		{	return MeasureRepeatedChar(c, charCount);
		}

		/// <summary>
		/// Reports how many copies of c fit in width and the width they fill. For width 25 and a
		/// character 6 wide, that is 4 copies and 24. A character that measures 0 gives 0.
		/// </summary>
		int IPainter.MeasureRepeatedChar(char c, int width, out int charCount)
		{	int charWidth  = MeasureText(new string(c,1));
			charCount = (charWidth != 0 ? width / charWidth : 0);

			return (charCount * charWidth);
		}

		/// <summary>
		/// Drawing methods use this Graphics directly, so it must be set before any of them is
		/// called.
		/// </summary>
		public void SetGraphics( System.Drawing.Graphics graphics)
		{   _graphics = graphics;
		}

		void IPainter.SetGraphics(System.Drawing.Graphics graphics)
		{	SetGraphics(graphics);
		}

		/// <summary>
		/// After this, Transform and Surface return null.
		/// </summary>
		public void ClearGraphics()
		{	_graphics = null;
		}

		void IPainter.ClearGraphics()
		{	ClearGraphics();
		}

		public void FillRect(System.Drawing.Rectangle aRect)
		{	this.FillRectXywh(aRect.X, aRect.Y, aRect.Width, aRect.Height);
		}

		void IPainter.FillRect(System.Drawing.Rectangle bounds)
		{	FillRect(bounds);
		}

		public virtual void FillRectXywh( int x, int y, int width, int height)
		{	_graphics.FillRectangle(_bkgroundBrush, x, y, width, height);
		}

		void IPainter.FillRectXywh(int x, int y, int width, int height)
		{	FillRectXywh(x, y, width, height);
		}

		/// <summary>
		/// The saved colour is restored in finally, so the brush colour is put back even if the
		/// fill throws.
		/// </summary>
		public void FillRectInColor(Color color, Rectangle aRect)
		{   Color savedColor = GetSolidBrushColor();
			try
			{	SetSolidBrushColor(color);
				this.FillRect(aRect);
			}
			finally
			{	SetSolidBrushColor(savedColor);
			}
		}

		void IPainter.FillRectInColor(Color color, Rectangle bounds)
		{	FillRectInColor(color, bounds);
		}

		public void FillRectXywhInColor(Color color, int x, int y, int width, int height)
		{   Color savedColor = GetSolidBrushColor();
			try
			{	SetSolidBrushColor(color);
				FillRectXywh(x, y, width, height);
			}
			finally
			{	SetSolidBrushColor(savedColor);
			}
		}

		void IPainter.FillRectXywhInColor(Color color, int x, int y, int width, int height)
		{	FillRectXywhInColor(color, x, y, width, height);
		}

		public virtual void FillPolygonInColor(Color color, Point[] points)
		{   Color savedColor = GetSolidBrushColor();
			try
			{	SetSolidBrushColor(color);
				_graphics.FillPolygon(_bkgroundBrush, points);
			}
			finally
			{	SetSolidBrushColor(savedColor);
			}
		}

		void IPainter.FillPolygonInColor(Color color, Point[] points)
		{	FillPolygonInColor(color, points);
		}

		public virtual void FillGradientRect(Rectangle bounds, Color startColor, Color endColor, Point p0, Point p1)
		{	FillGradientRectXywh(bounds.X, bounds.Y, bounds.Width, bounds.Height, startColor, endColor, p0, p1);
		}

		void IPainter.FillGradientRect(Rectangle bounds, Color startColor, Color endColor, Point p0, Point p1)
		{	FillGradientRect(bounds, startColor, endColor, p0, p1);
		}

		/// <summary>
		/// The gradient runs from p0 to p1, whatever the rectangle's position; the using block
		/// disposes the temporary brush.
		/// </summary>
		public virtual void FillGradientRectXywh(int x, int y, int width, int height, Color startColor, Color endColor, Point p0, Point p1)
		{	using (Brush gradientBrush = new System.Drawing.Drawing2D.LinearGradientBrush(p0, p1, startColor, endColor))
			{	_graphics.FillRectangle(gradientBrush, x, y, width, height);
			}
		}

		void IPainter.FillGradientRectXywh(int x, int y, int width, int height, Color startColor, Color endColor, Point p0, Point p1)
		{	FillGradientRectXywh(x, y, width, height, startColor, endColor, p0, p1);
		}

		/// <summary>
		/// The native theme call needs a device context, so one is borrowed from _graphics and
		/// given back in finally; the Graphics should not be drawn on while the handle is out.
		/// </summary>
		public virtual void DrawThemeBackground(IntPtr hTheme, int aPart, int aState, Rectangle aRect)
		{
			IntPtr handle = _graphics.GetHdc();
			
			try 
			{	ThemeNative.ThemeRect bounds = new ThemeNative.ThemeRect(aRect);
				ThemeNative.DrawThemeBackground(hTheme, handle, aPart, aState, ref bounds, IntPtr.Zero);
			}
			finally 
			{	_graphics.ReleaseHdc(handle);
			}
		}

		void IPainter.DrawThemeBackground(IntPtr hTheme, int part, int state, Rectangle bounds)
		{	DrawThemeBackground(hTheme, part, state, bounds);
		}

		public void DrawRectOutline(Rectangle aRect)
		{   this.DrawBorder3DWithPad(aRect.X, aRect.Y, aRect.Width, aRect.Height);
		}

		void IPainter.DrawRectOutline(Rectangle bounds)
		{	DrawRectOutline(bounds);
		}

		/// <summary>
		/// Draws a plain rectangle outline with the pen chosen by SetPen.
		/// </summary>
		public virtual void DrawBorder3DWithPad(int x, int y, int width, int height)
		{	_graphics.DrawRectangle(_backgroundPen, x, y, width, height);
		}

		void IPainter.DrawBorder3DWithPad(int x, int y, int width, int height)
		{	DrawBorder3DWithPad(x, y, width, height);
		}

		/// <summary>
		/// A one-pixel dotted pen is made for each call and disposed after drawing, outside the pen
		/// cache.
		/// </summary>
		public virtual void DrawDottedRect(int x, int y, int width, int height, Color color)
		{	Pen dottedPen = new Pen(color, 1);
			dottedPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

			_graphics.DrawRectangle(dottedPen, x, y, width, height);
			
			dottedPen.Dispose();
		}

		void IPainter.DrawDottedRect(int x, int y, int width, int height, Color color)
		{	DrawDottedRect(x, y, width, height, color);
		}

		public void DrawDottedRectOutline(Rectangle rect, Color color)
		{	DrawDottedRect(rect.Left, rect.Top, rect.Width, rect.Height, color);
		}

		void IPainter.DrawDottedRectOutline(Rectangle rect, Color color)
		{	DrawDottedRectOutline(rect, color);
		}

		/// <summary>
		/// The ellipse fills the box from left,top to right,bottom, drawn as a full 360-degree arc
		/// with the current pen.
		/// </summary>
		public virtual void DrawEllipse(int left, int top, int right, int bottom, int xDiameter, int yDiameter)
		{	_graphics.DrawArc(_backgroundPen, left, top, (right - left), (bottom - top), 0, 360);
		}

		void IPainter.DrawEllipse(int left, int top, int right, int bottom, int xDiameter, int yDiameter)
		{	DrawEllipse(left, top, right, bottom, xDiameter, yDiameter);
		}

		public virtual void DrawLine(int x0, int y0, int x1, int y1)
		{	_graphics.DrawLine(_backgroundPen, x0, y0, x1, y1);
		}

		void IPainter.DrawLine(int x0, int y0, int x1, int y1)
		{	DrawLine(x0, y0, x1, y1);
		}

		/// <summary>
		/// The pen is built from the arguments for each call and disposed after drawing, so the
		/// cached pens are untouched.
		/// </summary>
		public virtual void DrawStyledLine(int x0, int y0, int x1, int y1, Color color, int width, System.Drawing.Drawing2D.DashStyle style)
		{	Pen pen = new Pen(color, width);
			pen.DashStyle = style;
			_graphics.DrawLine(pen, x0, y0, x1, y1);
			pen.Dispose();
		}

		void IPainter.DrawStyledLine(int x0, int y0, int x1, int y1, Color color, int width, System.Drawing.Drawing2D.DashStyle style)
		{	DrawStyledLine(x0, y0, x1, y1, color, width, style);
		}

		public virtual void DrawDottedLine(int x0, int y0, int x1, int y1, Color color)
		{	Pen dottedPen = new Pen(color, 1);
			dottedPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
			_graphics.DrawLine(dottedPen, x0, y0, x1, y1);
			dottedPen.Dispose();
		}

		void IPainter.DrawDottedLine(int x0, int y0, int x1, int y1, Color color)
		{	DrawDottedLine(x0, y0, x1, y1, color);
		}

		/// <summary>
		/// Left is snapped down and right up to multiples of 6, and one point is placed every 2
		/// pixels. The count is forced to 4+3k, the shape DrawBeziers needs. Example: Left 10 and
		/// Right 31 give 6 and 36, so 15 points, rounded up to 16. Each point sits at Bottom-1,
		/// raised by 2 when i%3 is 0 and lowered by 2 when it is 2.
		/// </summary>
		public virtual void DrawZigzagLine(Rectangle aRect, Color bkgroundColor)
		{	int left  = aRect.Left - (aRect.Left % 6);
			int widthRemainder = aRect.Right % 6;
			int right = (widthRemainder == 0 ? aRect.Right : aRect.Right + (6 - widthRemainder));
			int numElements = (right - left) >> 1;

			if (numElements < 4)
			{	numElements = 4;
			}
			else
			{	widthRemainder = (numElements  - 4) / 3;
				if (((numElements - 4) % 3) != 0)
				{	widthRemainder++;
				}
				numElements = 4 + (widthRemainder * 3);
			}

			Point[] points = new Point[numElements];
			for ( int i = 0;  i < numElements;  i++)
			{	points[i].X = left + i * 2;
				points[i].Y = aRect.Bottom - 1;
				switch (i % 3)
				{	case 0 :	points[i].Y -= 2;	break;
					case 2 :	points[i].Y += 2;	break;
				}
			}
			// The pen comes from the colour cache, so it is not disposed here.
			_graphics.DrawBeziers((Pen)GetPen(bkgroundColor), points);
		}

		void IPainter.DrawZigzagLine(Rectangle bounds, Color bkgroundColor)
		{	DrawZigzagLine(bounds, bkgroundColor);
		}

		/// <summary>
		/// A null list or an index outside the list draws nothing; the fetched image is disposed
		/// after being drawn at its natural size.
		/// </summary>
		public virtual void DrawImageListItem(ImageList imageList, int imageNumber, Rectangle bounds)
		{	if (imageList == null)
			{	return;
			}
			if ((imageNumber >= 0) && (imageNumber < imageList.Images.Count))
			{	using (Image image = imageList.Images[imageNumber])
				{	_graphics.DrawImage(image, bounds.Left, bounds.Top);
				}
			}
		}

		void IPainter.DrawImageListItem(ImageList imageList, int imageNumber, Rectangle bounds)
		{	DrawImageListItem(imageList, imageNumber, bounds);
		}
			
		/// <summary>
		/// The source area x, y, xSize, ySize is scaled into bounds, with imageAttributes applied.
		/// </summary>
		public virtual void DrawImageListItemScaled(ImageList imageList, int imageNumber, Rectangle bounds, int x, int y, int xSize, int ySize, System.Drawing.GraphicsUnit graphicsUnit, ImageAttributes imageAttributes)
		{	if (imageList == null)
			{	return;
			}
			if ((imageNumber >= 0) && (imageNumber < imageList.Images.Count))
			{	using (Image image = imageList.Images[imageNumber])
				{	_graphics.DrawImage(image, bounds, x, y, xSize, ySize, graphicsUnit, imageAttributes);
				}
			}
		}

		void IPainter.DrawImageListItemScaled(ImageList imageList, int imageNumber, Rectangle bounds, int x, int y, int xSize, int ySize, System.Drawing.GraphicsUnit graphicsUnit, ImageAttributes imageAttributes)
		{	DrawImageListItemScaled(imageList, imageNumber, bounds, x, y, xSize, ySize, graphicsUnit, imageAttributes);
		}

		/// <summary>
		/// In borders, Left and Top give the width of the left column and height of the top row.
		/// Right and Bottom give the source offsets where the right column and bottom row begin,
		/// and Width and Height give the size of the middle slice. Example: a 30x30 source with
		/// borders (8,8,14,14) gives Right 22 and a right width of 8. The four corners keep their
		/// size while the edges and centre stretch to fill dstBounds.
		/// </summary>
		public virtual void DrawNineSliceImage(Rectangle dstBounds, Rectangle borders, Rectangle srcBounds, Bitmap srcBitmap)
		{	if (srcBitmap == null)
			{	return;
			}

			// Width of the right column and height of the bottom row in the source, derived from
			// the source size and the Right/Bottom offsets.
			int rightWidth = (srcBounds.Width - borders.Right);
			int bottomHeight = (srcBounds.Height - borders.Bottom);

			_graphics.DrawImage(srcBitmap, dstBounds.Left, dstBounds.Top, 
				new Rectangle(srcBounds.Left, srcBounds.Top, borders.Left, borders.Top),
				GraphicsUnit.Pixel);
			// Draws the left edge, stretched vertically between the top-left and bottom-left
			// corners.
			_graphics.DrawImage(srcBitmap, 
				new Rectangle(dstBounds.Left, dstBounds.Top + borders.Top, borders.Left, (dstBounds.Height - bottomHeight - borders.Top)), 
				srcBounds.Left, srcBounds.Top + borders.Top, borders.Left, borders.Height, 
				GraphicsUnit.Pixel);
			_graphics.DrawImage(srcBitmap, dstBounds.Left, dstBounds.Bottom - bottomHeight, 
				new Rectangle(srcBounds.Left, srcBounds.Top + borders.Bottom, borders.Left, bottomHeight), 
				GraphicsUnit.Pixel);
			// Draws the top edge, stretched horizontally between the two top corners.
			_graphics.DrawImage(srcBitmap, 
				new Rectangle(dstBounds.Left + borders.Left, dstBounds.Top, (dstBounds.Width - borders.Left - rightWidth), borders.Top), 
				srcBounds.Left + borders.Left, srcBounds.Top, borders.Width, borders.Top, 
				GraphicsUnit.Pixel);
			// Draws the centre slice, stretched both ways.
			_graphics.DrawImage(srcBitmap, 
				new Rectangle(dstBounds.Left + borders.Left, dstBounds.Top + borders.Top, (dstBounds.Width - borders.Left - rightWidth), (dstBounds.Height - borders.Top - bottomHeight)), 
				srcBounds.Left + borders.Left, srcBounds.Top + borders.Top, borders.Width, borders.Height, 
				GraphicsUnit.Pixel);
			_graphics.DrawImage(srcBitmap, 
				new Rectangle(dstBounds.Left + borders.Left, dstBounds.Bottom - bottomHeight, (dstBounds.Width - borders.Left - rightWidth), bottomHeight), 
				srcBounds.Left + borders.Left, srcBounds.Top + borders.Bottom, borders.Width, bottomHeight, 
				GraphicsUnit.Pixel);
			_graphics.DrawImage(srcBitmap, 
				dstBounds.Right - rightWidth, dstBounds.Top, 
				new Rectangle(srcBounds.Right - rightWidth, srcBounds.Top, rightWidth, borders.Top), 
				GraphicsUnit.Pixel);
			_graphics.DrawImage(srcBitmap, 
				new Rectangle(dstBounds.Right - rightWidth, dstBounds.Top + borders.Top, rightWidth, (dstBounds.Height - bottomHeight - borders.Top)), 
				srcBounds.Left + borders.Right, srcBounds.Top + borders.Top, rightWidth, borders.Height, 
				GraphicsUnit.Pixel);
			_graphics.DrawImage(srcBitmap, 
				dstBounds.Right - rightWidth, dstBounds.Bottom - bottomHeight, 
				new Rectangle(srcBounds.Left + borders.Right, srcBounds.Top + borders.Bottom, rightWidth, bottomHeight), 
				GraphicsUnit.Pixel);
		}

		void IPainter.DrawNineSliceImage(Rectangle dBounds, Rectangle borders, Rectangle sBounds, Bitmap sBitmap)
		{	DrawNineSliceImage(dBounds, borders, sBounds, sBitmap);
		}

		void IPainter.Draw3DBorder(ref Rectangle r, System.Windows.Forms.Border3DStyle border, System.Windows.Forms.Border3DSide side)
		{	((IPainter)this).Draw3DBorder(ref r,  border,  side, 0);
		}

		/// <summary>
		/// Uses the WinForms 3D border painter on _graphics; r is not changed here.
		/// </summary>
		void IPainter.Draw3DBorder(ref Rectangle r, Border3DStyle border, Border3DSide side, int iDelta)
		{	ControlPaint.DrawBorder3D(_graphics, r, border, side);
		}


		public virtual void DrawPolygonOutline(Point[] points, Color color)
		{	_graphics.DrawPolygon((Pen)GetPen(color), points);
		}

		void IPainter.DrawPolygonOutline(Point[] points, Color color)
		{	DrawPolygonOutline(points, color);
		}

		/// <summary>
		/// Each DrawText variant passes its arguments to DrawTextAtFull; a zero-size rectangle at
		/// x,y is used when no rectangle is given.
		/// </summary>
		public void DrawText(string s, int stringLength, int x, int y)
		{	this.DrawTextAtFull(s, stringLength, new Rectangle(x, y, 0, 0), x, y, false, false, -1);
		}

		void IPainter.DrawText(string s, int stringLength, int x, int y)
		{	DrawText(s, stringLength, x, y);
		}

		public void DrawTextFlags(string s, int stringLength, int x, int y, bool transparent, bool invert)
		{	this.DrawTextAtFull(s, stringLength, new Rectangle(x, y, 0, 0), x, y, transparent, invert, -1);
		}

		void IPainter.DrawTextFlags(string s, int stringLength, int x, int y, bool transparent, bool invert)
		{	DrawTextFlags(s, stringLength, x, y, transparent, invert);
		}

		public void DrawTextInRect(string s, int stringLength, Rectangle rect)
		{	this.DrawTextAtFull(s, stringLength, rect, rect.Left, rect.Top, false, false, -1);
		}

		void IPainter.DrawTextInRect(string s, int stringLength, Rectangle rect)
		{	DrawTextInRect(s, stringLength, rect);
		}

		public void DrawTextInRectFlags(string s, int stringLength, Rectangle rect, bool transparent, bool invert)
		{	this.DrawTextAtFull(s, stringLength, rect, rect.Left, rect.Top, transparent, invert, -1);
		}

		void IPainter.DrawTextInRectFlags(string s, int stringLength, Rectangle rect, bool transparent, bool invert)
		{	DrawTextInRectFlags(s, stringLength, rect, transparent, invert);
		}

		public void DrawTextInRectClipped(string s, int stringLength, Rectangle rect, bool transparent, bool invert, int tabmarker)
		{	this.DrawTextAtFull(s, stringLength, rect, rect.Left, rect.Top, transparent, invert, tabmarker);
		}

		public void DrawTextAt(string s, int stringLength, Rectangle rect, int x, int y, bool transparent, bool invert)
		{	this.DrawTextAtFull(s, stringLength, rect, x, y, transparent, invert, -1);
		}

		void IPainter.DrawTextAt(string s, int stringLength, Rectangle rect, int x, int y, bool transparent, bool invert)
		{	DrawTextAt(s, stringLength, rect, x, y, transparent, invert);
		}

		/// <summary>
		/// stringLength -1 draws the whole string. Transparent clears NoWrap; otherwise NoClip is
		/// set. With invert, the given rect is filled with the fill brush before it is moved to
		/// x,y. The text is then drawn with the text brush, and the saved format flags are restored
		/// at the end.
		/// </summary>
		public virtual void DrawTextAtFull(string s, int stringLength, Rectangle rect, int x, int y, 
			bool transparent, bool invert, int tabmarker)  // -1 == no tab-marker
		{	if ( s == null )
			{	return;
			}

			string sToDraw = (stringLength == -1 ? s : s.Substring(0, stringLength));

			// store old format flags, restore at the end of this function.
			StringFormatFlags originalFlags = this.StringFormatter.FormatFlags;

			if (transparent == true)
			{	StringFormatter.FormatFlags &= ~StringFormatFlags.NoWrap;
			}
			else
			{	StringFormatter.FormatFlags |= StringFormatFlags.NoClip;
			}
			if (invert == true)
			{	_graphics.FillRectangle(_bkgroundBrush, rect);
			}
			// Only the position changes; the width and height of rect still bound the text.
			rect.X = x;
			rect.Y = y;
			_graphics.DrawString(sToDraw, this.Font, this._foregroundBrush, rect, StringFormatter);

			StringFormatter.FormatFlags = originalFlags;
		}

		void IPainter.DrawTextAtFull(string s, int stringLength, Rectangle rect, int x, int y, 
			bool transparent, bool invert, int tabmarker)
		{	this.DrawTextAtFull(s, stringLength, rect, x, y, transparent, invert, tabmarker);
		}

		/// <summary>
		/// Draws text, not a border, and leaves the format flags as they are, unlike
		/// DrawTextAtFull.
		/// </summary>
		public virtual void DrawBorder3D(string s, int stringLength, Rectangle rect)
		{
			if (s == null)
			{	return;
			}

			string sToDraw = (stringLength == -1 ? s : s.Substring(0, stringLength));

			_graphics.DrawString(sToDraw, this.Font, this._foregroundBrush, rect, StringFormatter);
		}

		void IPainter.DrawBorder3D(string s, int stringLength, Rectangle rect)
		{ this.DrawBorder3D(s, stringLength, rect);
		}

		/// <summary>
		/// The matrix maps p to (p + (x,y)) * scale: with x 10 and scale 2, point 5 maps to 30. It
		/// replaces any earlier transform.
		/// </summary>
		public virtual void SetScale(int x, int y, float xScale, float yScale)
		{
			_haveDoneTransform = true;
			_graphics.Transform = new System.Drawing.Drawing2D.Matrix(xScale, 0, 0, yScale, x * xScale, y * yScale);
		}

		void IPainter.SetScale(int x, int y, float xScale, float yScale)
		{	SetScale(x, y, xScale, yScale);
		}

		/// <summary>
		/// Only a transform set through SetScale is reset; one set directly on Surface while the
		/// flag is false stays in place.
		/// </summary>
		public virtual void ResetOrigin()
		{	if (_haveDoneTransform)
			{	_graphics.Transform = new System.Drawing.Drawing2D.Matrix(1,0,0,1,0,0);
				_haveDoneTransform = false;
			}
		}

		void IPainter.ResetOrigin()
		{	ResetOrigin();
		}
		
		/// <summary>
		/// Intersects the current clip with the rectangle, so the clip can only shrink.
		/// </summary>
		public virtual void IntersectClipXywh(int left,int top, int width, int height)
		{	System.Drawing.Rectangle clipRect = new Rectangle(left, top, width, height);
			_graphics.IntersectClip(clipRect);
		}

		public virtual void ExcludeClipXywh(int left,int top, int width, int height)
		{	System.Drawing.Rectangle clipRect = new Rectangle(left, top, width, height);
			_graphics.ExcludeClip(clipRect);
		}

		public virtual void IntersectClipRect(Rectangle rect)
		{	_graphics.IntersectClip(rect);
		}

		void IPainter.IntersectClipRect(Rectangle rect)
		{	IntersectClipRect(rect);
		}
		
		public virtual void ExcludeClipRect(Rectangle rect)
		{	_graphics.ExcludeClip(rect);
		}

		/// <summary>
		/// The Clip getter returns a Region object that is disposed here; the HRGN made from it is
		/// a separate GDI handle returned to the caller.
		/// </summary>
		public virtual IntPtr GetClipHandle(Rectangle rect)
		{	System.Drawing.Region clipRgn = _graphics.Clip;
			IntPtr 	retVal = clipRgn.GetHrgn(_graphics);
			clipRgn.Dispose();
			return retVal;
		}

		/// <summary>
		/// A zero handle leaves the clip unchanged.
		/// </summary>
		public virtual void SetClipHandle(IntPtr hrgn)
		{	if (hrgn != IntPtr.Zero)
			{	System.Drawing.Region clipRgn = Region.FromHrgn(hrgn);
				// Replace mode makes the given region the new clip.
				_graphics.SetClip(clipRgn, System.Drawing.Drawing2D.CombineMode.Replace);
				clipRgn.Dispose();
			}
		}

		void IPainter.SetClipHandle(IntPtr hrgn)
		{	this.SetClipHandle(hrgn);
		}

		/// <summary>
		/// Returns the current world transform of _graphics, or null when no Graphics is set.
		/// </summary>
		public System.Drawing.Drawing2D.Matrix Transform
		{	get	
			{	if (_graphics != null)
				{	return _graphics.Transform;
				}
				return null;
			}
		}

		System.Drawing.Drawing2D.Matrix IPainter.Transform
		{
			get { return Transform; }
		}


		public Graphics Surface
		{	get		
			{	if (_graphics != null)
				{	return _graphics;
				}
				return null;
			}
		}

		Graphics IPainter.Surface
		{
			get { return Surface; }
		}

		/// <summary>
		/// Lets callers swap the current pen directly. A pen set here need not come from the cache,
		/// and DisposePens only disposes what the cache holds.
		/// </summary>
		public Pen BorderPen
		{	get { return _backgroundPen; }
			set { _backgroundPen = value; }
		}

		/// <summary>
		/// Lets callers swap the fill brush used by FillRectXywh and inverted text, bypassing
		/// SetFillBrush.
		/// </summary>
		public Brush FillBrush
		{	get { return _bkgroundBrush; }
			set { _bkgroundBrush = value; }
		}
	}
}

namespace VelneNo.Common
{
    /// <summary>
    /// Holds a single static Initialize method that has an empty body, so calling it has no effect.
    /// </summary>
    internal class TrialTracker
    {
        static public void Initialize()
        {	}
    }
}
