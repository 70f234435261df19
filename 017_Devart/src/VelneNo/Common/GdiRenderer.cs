/*
 * Implements painting and text measurement on a native GDI device context taken from a GDI+
 * Graphics object, and most IPainter members are explicit wrappers that forward to a public or
 * virtual method of the same shape. Attach obtains the HDC, selects the current font, colors, pen
 * and brush into it and remembers what it replaced. Drawing calls then work on that HDC, and
 * Detach puts the old objects back, clears any world transform and releases the HDC, so every
 * Attach must be paired with a Detach. Fills that have no GDI path, such as gradients, use Suspend
 * and Resume to hand the Graphics back to GDI+ and then retake the HDC with the same scaling.
 * Measurement adds per-character widths from the current render font, and int.MaxValue is passed
 * through as an unbounded width or length.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using VelneNo.Common;

namespace VelneNo.Common
{
	internal class GdiRenderer : PainterBase, IPainter
	{
		/// <summary>
		/// Graphics mode that ResetScaling restores: the HDC's mode read in Attach, or the mode
		/// SetGraphicsMode returned when SetScaling or Resume switched to mode 2.
		/// </summary>
		private int graphicsMode = 1;

		private Graphics graphics;

		/// <summary>
		/// Native device context; it is nonzero only between Attach and Detach, and the setters
		/// skip their native calls while it is zero.
		/// </summary>
		private IntPtr hdc;

		/// <summary>
		/// Brush of the current back color, used by FillRect, DrawEdge, FillPolygon and
		/// DrawPolyline; SetBackColor sets it even when the color is not applied to the HDC.
		/// </summary>
		private IntPtr brush;

		/// <summary>
		/// Pen of the current pen color, set in SetPen and selected into the HDC by Attach.
		/// </summary>
		private IntPtr pen;

		/// <summary>
		/// This field and the five after it hold the values the native setters returned in Attach,
		/// which is the HDC's earlier state, and Detach writes them back.
		/// </summary>
		private int oldTextColor;

		private int oldBackColor;

		private bool oldOpaque;

		private IntPtr oldPen;

		private IntPtr oldBrush;

		private IntPtr oldFont;

		/// <summary>
		/// Native text format bits rebuilt by ApplyStringFormat and used only by DrawTextLimited.
		/// </summary>
		private int textFormat;

		/// <summary>
		/// True while a world transform set by SetScaling or Resume is on the HDC; ResetScaling
		/// acts only when it is set.
		/// </summary>
		private bool scaled;

		/// <summary>
		/// Scaling flag and matrix saved by Suspend, so Resume can put the same transform back on
		/// the new HDC.
		/// </summary>
		private bool suspendedScaled;

		private VelneNo.Common.ThemeNative.TransformMatrix transform;

		private VelneNo.Common.ThemeNative.TransformMatrix suspendedTransform;

		/// <summary>
		/// Length of the advance array handed out by GetCacheBuffer; the array is reallocated only
		/// when a larger size is asked for.
		/// </summary>
		private int bufferSize;

		private int[] buffer;

		public GdiRenderer()
		{
		}

		/// <summary>
		/// Selects a font handle only while attached and does not keep the handle it replaces,
		/// because Attach has already saved the HDC's original font for Detach.
		/// </summary>
		private void SelectFont(IntPtr font)
		{
			if (this.hdc != IntPtr.Zero)
			{
				VelneNo.Common.ThemeNative.SelectObject(this.hdc, font);
			}
		}

		/// <summary>
		/// Width of count copies of one character. int.MaxValue passes through as an unbounded
		/// count, and zero or negative counts give 0. Example: a 7-pixel character with count 3
		/// gives 21.
		/// </summary>
		private int MeasureChars(ITextMeasurer measurer, char ch, int count)
		{
			if (count == 2147483647)
			{
				return 2147483647;
			}
			if (count <= 0)
			{
				return 0;
			}
			if (this.IsFixedWidth())
			{
				return count * measurer.GetCharWidth();
			}
			return count * measurer.GetCharWidth(ch);
		}

		/// <summary>
		/// Inverse of MeasureChars: count receives how many copies of ch fit in width, and their
		/// total width is returned. Example: width 25 and a 6-pixel character give count 4 and
		/// result 24. A zero-width character or a non-positive width gives 0 and count 0.
		/// </summary>
		private int FitChars(ITextMeasurer measurer, char ch, int width, out int count)
		{
			if (width == 2147483647)
			{
				count = 2147483647;
				return 2147483647;
			}
			int charWidth = 0;
			count = 0;
			if (width > 0)
			{
				if (this.IsFixedWidth())
				{
					charWidth = measurer.GetCharWidth();
				}
				else
				{
					charWidth = measurer.GetCharWidth(ch);
				}
				if (charWidth > 0)
				{
					count = width / charWidth;
					return count * charWidth;
				}
			}
			return 0;
		}

		private void ClearCacheBuffer()
		{
			this.buffer = null;
			this.bufferSize = 0;
		}

		/// <summary>
		/// Adds up the widths of text[start] through text[start + length - 1]. A length of -1
		/// stands for text.Length, int.MaxValue is returned unchanged as unbounded, and a null text
		/// or measurer gives 0. In fixed-width mode the length is multiplied by the single font
		/// width instead.
		/// </summary>
		protected virtual int MeasureStringWidth(ITextMeasurer measurer, string text, int start, int length)
		{
			if (length == 2147483647)
			{
				return 2147483647;
			}
			if (text == null || measurer == null)
			{
				return 0;
			}
			if (length == -1)
			{
				length = text.Length;
			}
			if (this.IsFixedWidth())
			{
				return length * measurer.GetCharWidth();
			}
			int width = 0;
			for (int i = start; i < start + length; i++)
			{
				width = width + measurer.GetCharWidth(text[i]);
			}
			return width;
		}

		/// <summary>
		/// Counts how many characters from start fit in width and returns their measured width.
		/// With wholeCharsOnly false, a character that crosses the edge still counts when more than
		/// half of it fits, so the result can exceed width.
		/// </summary>
		protected virtual int FitStringToWidth(ITextMeasurer measurer, string text, int start, int length, int width, out int count, bool wholeCharsOnly)
		{
			count = 0;
			if (text == null)
			{
				return 0;
			}
			if (length == -1)
			{
				length = text.Length - start;
			}
			// A width of int.MaxValue means no limit, so the whole range fits.
			if (width == 2147483647)
			{
				count = length;
				return 2147483647;
			}
			if (this.IsFixedWidth())
			{
				int charWidth = measurer.GetCharWidth();
				// A zero fixed width fits every character and measures 0.
				if (charWidth == 0)
				{
					count = length;
				}
				else
				{
					if (wholeCharsOnly)
					{
						count = width / charWidth;
					}
					else
					{
						// Rounds to the nearest whole count, and Math.Round on a double rounds
						// midpoints to even. Width 15 with 6-pixel characters (2.5) gives 2, and
						// width 21 (3.5) gives 4.
						count = (int)Math.Round((double)width / charWidth);
					}
					count = Math.Min(count, length);
				}
				return count * charWidth;
			}
			// Proportional case: width is reduced by each character in turn. With 6-pixel
			// characters and width 16 it goes 10, 4, then -2; -2 is above -3 (-6/2), so the third
			// character counts, giving count 3 and result 18. With width 15 the third step reaches
			// exactly -3, so the loop stops at count 2.
			for (int i = start; i < start + length; i++)
			{
				int charWidth = measurer.GetCharWidth(text[i]);
				width -= charWidth;
				if (width < 0)
				{
					if (wholeCharsOnly || width <= -charWidth / 2)
					{
						break;
					}
					count = count + 1;
					break;
				}
				else
				{
					count = count + 1;
				}
			}
			return this.MeasureStringWidth(measurer, text, start, count);
		}

		/// <summary>
		/// Subclasses return true to measure every character with the single GetCharWidth() value
		/// and to let GetCacheBuffer fill with the font width.
		/// </summary>
		protected virtual bool IsFixedWidth()
		{
			return false;
		}

		protected override RenderFont CreateRenderFont(Font font)
		{
			return new GdiRenderFont(font, this.fontContext);
		}

		/// <summary>
		/// Deletes each native handle listed by GetFontHandles, then lets the base class release
		/// the rest of the cache.
		/// </summary>
		protected override void ReleaseFontCache()
		{
			foreach (DictionaryEntry entry in this.GetFontHandles())
			{
				VelneNo.Common.ThemeNative.DeleteObject((IntPtr)entry.Value);
			}
			base.ReleaseFontCache();
		}

		/// <summary>
		/// Same pattern for the brush handles made by CreateBrush.
		/// </summary>
		protected override void ReleaseBrushCache()
		{
			foreach (DictionaryEntry entry in this.GetBrushHandles())
			{
				VelneNo.Common.ThemeNative.DeleteObject((IntPtr)entry.Value);
			}
			base.ReleaseBrushCache();
		}

		/// <summary>
		/// One-pixel pen of style 0, the value ToPenStyle gives for DashStyle.Solid.
		/// </summary>
		protected override object CreatePen(Color color)
		{
			return VelneNo.Common.ThemeNative.CreatePen(0, 1, VelneNo.Common.ThemeNative.ToColorRef(color));
		}

		protected override object CreateBrush(Color color)
		{
			return VelneNo.Common.ThemeNative.CreateSolidBrush(VelneNo.Common.ThemeNative.ToColorRef(color));
		}

		/// <summary>
		/// After the base updates the current render font, its handle is selected into the HDC at
		/// once if one is attached, so later text calls use it.
		/// </summary>
		protected override void SetFont(Font font, FontStyle style)
		{
			base.UpdateFont(font, style);
			if (this.GetRenderFont() != null)
			{
				this.SelectFont(this.GetRenderFont().GetHandle());
			}
		}

		protected override void SetFontStyle(FontStyle style)
		{
			base.UpdateFontStyle(style);
			if (this.GetRenderFont() != null)
			{
				this.SelectFont(this.GetRenderFont().GetHandle());
			}
		}

		protected override void SetTextColor(Color color)
		{
			if (this.hdc != IntPtr.Zero)
			{
				VelneNo.Common.ThemeNative.SetTextColor(this.hdc, VelneNo.Common.ThemeNative.ToColorRef(color));
			}
		}

		/// <summary>
		/// Rebuilds textFormat from zero. Near alignments add nothing, horizontal Center and Far
		/// add 1 and 2, and vertical Center and Far add 36 and 40, which share the 32 bit. For
		/// example, centered both ways with HotkeyPrefix.Show and EllipsisCharacter trimming gives
		/// 1 | 36 | 32768 = 32805.
		/// </summary>
		protected override void ApplyStringFormat(StringFormat format)
		{
			this.textFormat = 0;
			StringAlignment alignment = format.Alignment;
			switch (alignment)
			{
				case StringAlignment.Center:
				{
					this.textFormat |= 1;
					break;
				}
				case StringAlignment.Near:
				{
					this.textFormat = this.textFormat;
					break;
				}
				case StringAlignment.Far:
				{
					this.textFormat |= 2;
					break;
				}
			}
			switch (format.LineAlignment)
			{
				case StringAlignment.Center:
				{
					this.textFormat |= 36;
					break;
				}
				case StringAlignment.Near:
				{
					this.textFormat = this.textFormat;
					break;
				}
				case StringAlignment.Far:
				{
					this.textFormat |= 40;
					break;
				}
			}
			switch (format.HotkeyPrefix)
			{
				case System.Drawing.Text.HotkeyPrefix.Hide:
				{
					this.textFormat |= 1048576;
					break;
				}
				case System.Drawing.Text.HotkeyPrefix.Show:
				{
					break;
				}
				case System.Drawing.Text.HotkeyPrefix.None:
				{
					this.textFormat |= 2048;
					break;
				}
			}
			// Trimming values not listed, such as None, Character or Word, add no bits.
			switch (format.Trimming)
			{
				case StringTrimming.EllipsisCharacter:
				{
					this.textFormat |= 32768;
					break;
				}
				case StringTrimming.EllipsisPath:
				{
					this.textFormat |= 16384;
					break;
				}
				case StringTrimming.EllipsisWord:
				{
					this.textFormat |= 262144;
					break;
				}
			}
			if ((format.FormatFlags & StringFormatFlags.DirectionRightToLeft) != 0)
			{
				this.textFormat |= 131072;
			}
			if ((format.FormatFlags & StringFormatFlags.NoClip) != 0)
			{
				this.textFormat |= 256;
			}
		}

		/// <summary>
		/// Stores the cached pen for color. It is selected into the HDC only when select is true
		/// and a context is attached; otherwise Attach selects it later.
		/// </summary>
		protected override void SetPen(Color color, bool select)
		{
			this.pen = (IntPtr)this.GetPen(color);
			if (select && this.hdc != IntPtr.Zero)
			{
				VelneNo.Common.ThemeNative.SelectObject(this.hdc, this.pen);
			}
		}

		/// <summary>
		/// The brush is always updated so fills use the new color. apply only controls whether the
		/// HDC's background color, used behind opaque text, changes too.
		/// </summary>
		protected override void SetBackColor(Color color, bool apply)
		{
			this.brush = (IntPtr)this.GetBrush(color);
			if (apply && this.hdc != IntPtr.Zero)
			{
				VelneNo.Common.ThemeNative.SetBkColor(this.hdc, VelneNo.Common.ThemeNative.ToColorRef(color));
			}
		}

		/// <summary>
		/// Background mode 2 is used for opaque and 1 for transparent, the same mapping Attach and
		/// Detach use.
		/// </summary>
		protected override void SetBackgroundMode(bool opaque)
		{
			if (this.hdc != IntPtr.Zero)
			{
				VelneNo.Common.ThemeNative.SetBkMode(this.hdc, (opaque ? 2 : 1));
			}
		}

		/// <summary>
		/// Forgets the pen and brush handles without deleting them, since they come from the base
		/// caches, and drops the advance buffer before the base resets its own state.
		/// </summary>
		public override void Reset()
		{
			this.ClearCacheBuffer();
			this.pen = IntPtr.Zero;
			this.brush = IntPtr.Zero;
			base.ResetCore();
		}

		public Matrix GetTransform()
		{
			if (this.graphics != null)
			{
				return this.graphics.Transform;
			}
			return null;
		}

		Matrix VelneNo.Common.IPainter.GetTransform()
		{
			return this.GetTransform();
		}

		public Graphics GetGraphics()
		{
			return this.graphics;
		}

		Graphics VelneNo.Common.IPainter.GetGraphics()
		{
			return this.GetGraphics();
		}

		/// <summary>
		/// Switches the HDC to graphics mode 2, which SetWorldTransform needs, keeping the mode it
		/// replaced, then installs a scale with offset (x*scaleX, y*scaleY). Example: x 10, y 5 and
		/// scale 2 map point (0,0) to (20,10). Must be called while attached.
		/// </summary>
		public void SetScaling(int x, int y, float scaleX, float scaleY)
		{
			this.scaled = true;
			this.graphicsMode = VelneNo.Common.ThemeNative.SetGraphicsMode(this.hdc, 2);
			this.transform = new VelneNo.Common.ThemeNative.TransformMatrix(scaleX, 0f, 0f, scaleY, x * scaleX, y * scaleY);
			VelneNo.Common.ThemeNative.SetWorldTransform(this.hdc, ref this.transform);
		}

		void VelneNo.Common.IPainter.SetScaling(int x, int y, float scaleX, float scaleY)
		{
			this.SetScaling(x, y, scaleX, scaleY);
		}

		/// <summary>
		/// Does nothing unless scaled is set. Detach calls it so the HDC goes back to the Graphics
		/// with an identity transform and its earlier mode.
		/// </summary>
		public void ResetScaling()
		{
			// The transform is reset and the saved graphics mode is restored.
			if (this.scaled)
			{
				this.transform = new VelneNo.Common.ThemeNative.TransformMatrix(1f, 0f, 0f, 1f, 0f, 0f);
				VelneNo.Common.ThemeNative.SetWorldTransform(this.hdc, ref this.transform);
				VelneNo.Common.ThemeNative.SetGraphicsMode(this.hdc, this.graphicsMode);
				this.scaled = false;
			}
		}

		void VelneNo.Common.IPainter.ResetScaling()
		{
			this.ResetScaling();
		}

		/// <summary>
		/// Takes the HDC from graphics, selects the render font, text and back colors and
		/// background mode, and saves each previous value for Detach. The graphics mode is read so
		/// that ResetScaling has a value to restore. The pen and brush fields are selected last,
		/// after the back and pen colors are applied, and the handles they displace are kept. Until
		/// Detach, GDI+ drawing on this Graphics is not possible while the HDC is held.
		/// </summary>
		public void Attach(Graphics graphics)
		{
			this.graphics = graphics;
			this.hdc = graphics.GetHdc();
			// oldFont stays zero when there is no render font, and Detach uses that to skip
			// restoring it.
			this.oldFont = (this.GetRenderFont() != null ? VelneNo.Common.ThemeNative.SelectObject(this.hdc, this.GetRenderFont().GetHandle()) : IntPtr.Zero);
			this.oldTextColor = VelneNo.Common.ThemeNative.SetTextColor(this.hdc, VelneNo.Common.ThemeNative.ToColorRef(this.GetTextColor()));
			this.oldBackColor = VelneNo.Common.ThemeNative.SetBkColor(this.hdc, VelneNo.Common.ThemeNative.ToColorRef(this.GetBackColor()));
			this.oldOpaque = (VelneNo.Common.ThemeNative.SetBkMode(this.hdc, (this.IsOpaque() ? 2 : 1)) == 2);
			this.graphicsMode = VelneNo.Common.ThemeNative.GetGraphicsMode(this.hdc);
			this.ApplyBackColor(this.GetBackColor(), true);
			this.ApplyPenColor(this.GetPenColor(), false);
			this.oldPen = VelneNo.Common.ThemeNative.SelectObject(this.hdc, this.pen);
			this.oldBrush = VelneNo.Common.ThemeNative.SelectObject(this.hdc, this.brush);
		}

		void VelneNo.Common.IPainter.Attach(Graphics graphics)
		{
			this.Attach(graphics);
		}

		/// <summary>
		/// Puts back every saved object and setting and clears any world transform, and only then
		/// releases the HDC to the Graphics. graphics and hdc are cleared so that later setter
		/// calls do not touch a released context.
		/// </summary>
		public void Detach()
		{
			if (this.oldFont != IntPtr.Zero)
			{
				VelneNo.Common.ThemeNative.SelectObject(this.hdc, this.oldFont);
			}
			VelneNo.Common.ThemeNative.SetTextColor(this.hdc, this.oldTextColor);
			VelneNo.Common.ThemeNative.SetBkColor(this.hdc, this.oldBackColor);
			VelneNo.Common.ThemeNative.SetBkMode(this.hdc, (this.oldOpaque ? 2 : 1));
			VelneNo.Common.ThemeNative.SelectObject(this.hdc, this.oldPen);
			VelneNo.Common.ThemeNative.SelectObject(this.hdc, this.oldBrush);
			this.ResetScaling();
			this.graphics.ReleaseHdc(this.hdc);
			this.graphics = null;
			this.hdc = IntPtr.Zero;
		}

		void VelneNo.Common.IPainter.Detach()
		{
			this.Detach();
		}

		/// <summary>
		/// Releases the HDC so that GDI+ calls can be made on the Graphics, and copies any active
		/// world transform onto Graphics.Transform so GDI+ drawing lands in the same scaled place.
		/// Pair it with Resume.
		/// </summary>
		protected internal Graphics Suspend()
		{
			this.suspendedTransform = this.transform;
			this.suspendedScaled = this.scaled;
			Graphics graphic = this.graphics;
			this.Detach();
			if (this.suspendedScaled)
			{
				graphic.Transform = new Matrix(this.suspendedTransform.M11, this.suspendedTransform.M12, this.suspendedTransform.M21, this.suspendedTransform.M22, this.suspendedTransform.Dx, this.suspendedTransform.Dy);
			}
			return graphic;
		}

		/// <summary>
		/// Resets the Graphics transform to identity before Attach, then reattaches. If Suspend saw
		/// scaling, it reinstalls the saved world transform in mode 2 and keeps the replaced mode
		/// in graphicsMode for ResetScaling.
		/// </summary>
		protected internal void Resume(Graphics graphics)
		{
			if (this.suspendedScaled)
			{
				graphics.Transform = new Matrix(1f, 0f, 0f, 1f, 0f, 0f);
			}
			this.Attach(graphics);
			if (this.suspendedScaled)
			{
				this.transform = this.suspendedTransform;
				this.graphicsMode = VelneNo.Common.ThemeNative.SetGraphicsMode(this.hdc, 2);
				VelneNo.Common.ThemeNative.SetWorldTransform(this.hdc, ref this.transform);
				this.scaled = true;
			}
		}

		/// <summary>
		/// Returns a shared advance array of at least size entries for ExtTextOut, or null when
		/// width is negative and the font is not fixed-width. A new array is made only when size
		/// exceeds the current length and is filled with width, or with GetFontWidth() when width
		/// is -1; otherwise the existing array is returned with its earlier values. Example: size
		/// 10 and width 8 on an empty cache give ten 8s.
		/// </summary>
		protected internal int[] GetCacheBuffer(int size, int width)
		{
			if ((this.IsFixedWidth() ? true : width >= 0))
			{
				if (this.bufferSize < size)
				{
					this.ClearCacheBuffer();
					this.bufferSize = size;
					this.buffer = new int[this.bufferSize];
					for (int i = 0; i < this.bufferSize; i++)
					{
						this.buffer[i] = (width >= 0 ? width : this.GetFontWidth());
					}
				}
				return this.buffer;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Passing -1 gives the font-width array in fixed-width mode and null otherwise.
		/// </summary>
		protected internal int[] GetCacheBuffer(int size)
		{
			return this.GetCacheBuffer(size, -1);
		}

		/// <summary>
		/// Maps dash styles to native pen styles; Custom and any other value fall back to 0, the
		/// solid style.
		/// </summary>
		internal int ToPenStyle(DashStyle style)
		{
			DashStyle dashStyle = style;
			switch (dashStyle)
			{
				case DashStyle.Solid:
				{
					return 0;
				}
				case DashStyle.Dash:
				{
					return 1;
				}
				case DashStyle.Dot:
				{
					return 2;
				}
				case DashStyle.DashDot:
				{
					return 3;
				}
				case DashStyle.DashDotDot:
				{
					return 4;
				}
				default:
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Maps Border3DStyle to the edge style passed to the native DrawEdge; unlisted values give
		/// 0.
		/// </summary>
		private int ToEdgeStyle(Border3DStyle style)
		{
			Border3DStyle border3DStyle = style;
			switch (border3DStyle)
			{
				case Border3DStyle.Etched:
				{
					return 6;
				}
				case Border3DStyle.Raised:
				{
					return 5;
				}
				case Border3DStyle.Bump:
				{
					return 9;
				}
				case Border3DStyle.Sunken:
				{
					return 10;
				}
				case Border3DStyle.SunkenOuter:
				{
					return 2;
				}
				case Border3DStyle.RaisedOuter:
				{
					return 1;
				}
				case Border3DStyle.RaisedInner:
				{
					return 4;
				}
				case Border3DStyle.SunkenInner:
				{
					return 8;
				}
				case Border3DStyle.Flat:
				{
					return 16384;
				}
				default:
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Builds side flags for the native DrawEdge. All sets 2063, which is 1 | 2 | 4 | 8 | 2048,
		/// the same bits that the four sides and Middle set below.
		/// </summary>
		private int ToEdgeFlags(Border3DSide sides)
		{
			int flags = 0;
			if (sides == Border3DSide.All)
			{
				flags |= 2063;
			}
			if ((sides & Border3DSide.Bottom) != 0)
			{
				flags |= 8;
			}
			if ((sides & Border3DSide.Left) != 0)
			{
				flags |= 1;
			}
			if ((sides & Border3DSide.Middle) != 0)
			{
				flags |= 2048;
			}
			if ((sides & Border3DSide.Right) != 0)
			{
				flags |= 4;
			}
			if ((sides & Border3DSide.Top) != 0)
			{
				flags |= 2;
			}
			return flags;
		}

		/// <summary>
		/// Measures the whole string with the current render font.
		/// </summary>
		public int MeasureString(string text)
		{
			return this.MeasureString(text, 0, -1);
		}

		int VelneNo.Common.IPainter.MeasureString(string text)
		{
			return this.MeasureString(text);
		}

		public int MeasureString(string text, int start, int length)
		{
			return this.MeasureStringWidth(this.GetRenderFont(), text, start, length);
		}

		int VelneNo.Common.IPainter.MeasureString(string text, int start, int length)
		{
			return this.MeasureString(text, start, length);
		}

		int VelneNo.Common.IPainter.FitString(string text, int width, out int count, bool wholeCharsOnly)
		{
			return this.FitString(text, 0, -1, width, out count, wholeCharsOnly);
		}

		int VelneNo.Common.IPainter.FitString(string text, int start, int length, int width, out int count)
		{
			return this.FitString(text, start, length, width, out count, true);
		}

		int VelneNo.Common.IPainter.FitString(string text, int start, int length, int width, out int count, bool wholeCharsOnly)
		{
			return this.FitStringToWidth(this.GetRenderFont(), text, start, length, width, out count, wholeCharsOnly);
		}

		public int MeasureChar(char ch, int count)
		{
			return this.MeasureChars(this.GetRenderFont(), ch, count);
		}

		int VelneNo.Common.IPainter.MeasureChar(char ch, int count)
		{
			return this.MeasureChar(ch, count);
		}

		/// <summary>
		/// This overload fits rather than measures: count receives how many copies of ch fit in
		/// width.
		/// </summary>
		int VelneNo.Common.IPainter.MeasureChar(char ch, int width, out int count)
		{
			return this.FitChars(this.GetRenderFont(), ch, width, out count);
		}

		public void FillRectangle(Rectangle rect)
		{
			this.FillRect(rect.Left, rect.Top, rect.Width, rect.Height);
		}

		void VelneNo.Common.IPainter.FillRectangle(Rectangle rect)
		{
			this.FillRectangle(rect);
		}

		/// <summary>
		/// The brush handle is passed straight to the native fill, so it does not need to be
		/// selected into the HDC.
		/// </summary>
		public virtual void FillRect(int x, int y, int width, int height)
		{
			VelneNo.Common.ThemeNative.FillRect(this.hdc, x, y, width, height, this.brush);
		}

		void VelneNo.Common.IPainter.FillRect(int x, int y, int width, int height)
		{
			this.FillRect(x, y, width, height);
		}

		/// <summary>
		/// The previous back color is read first and put back in finally, so the painter's back
		/// color is the same after the call even if the fill throws.
		/// </summary>
		public void FillRectangleWithColor(Color color, Rectangle rect)
		{
			Color backColor = this.GetBackColor();
			try
			{
				this.ChangeBackColor(color);
				this.FillRectangle(rect);
			}
			finally
			{
				this.ChangeBackColor(backColor);
			}
		}

		void VelneNo.Common.IPainter.FillRectangleWithColor(Color color, Rectangle rect)
		{
			this.FillRectangleWithColor(color, rect);
		}

		public void FillRectangleWithColor(Color color, int x, int y, int width, int height)
		{
			Color backColor = this.GetBackColor();
			try
			{
				this.ChangeBackColor(color);
				this.FillRect(x, y, width, height);
			}
			finally
			{
				this.ChangeBackColor(backColor);
			}
		}

		void VelneNo.Common.IPainter.FillRectangleWithColor(Color color, int x, int y, int width, int height)
		{
			this.FillRectangleWithColor(color, x, y, width, height);
		}

		/// <summary>
		/// Sets both back and pen color so the outline and interior match, selects the brush
		/// explicitly for Polygon, and afterwards restores the previous brush handle and both
		/// colors.
		/// </summary>
		public virtual void FillPolygon(Color color, Point[] points)
		{
			Color backColor = this.GetBackColor();
			Color penColor = this.GetPenColor();
			try
			{
				this.ChangeBackColor(color);
				this.ChangePenColor(color);
				IntPtr previousBrush = VelneNo.Common.ThemeNative.SelectObject(this.hdc, this.brush);
				VelneNo.Common.ThemeNative.Polygon(this.hdc, points, points.Length);
				VelneNo.Common.ThemeNative.SelectObject(this.hdc, previousBrush);
			}
			finally
			{
				this.ChangeBackColor(backColor);
				this.ChangePenColor(penColor);
			}
		}

		void VelneNo.Common.IPainter.FillPolygon(Color color, Point[] points)
		{
			this.FillPolygon(color, points);
		}

		public void FillGradient(Rectangle rect, Color startColor, Color endColor, Point startPoint, Point endPoint)
		{
			this.FillGradientRect(rect.Left, rect.Top, rect.Width, rect.Height, startColor, endColor, startPoint, endPoint);
		}

		void VelneNo.Common.IPainter.FillGradient(Rectangle rect, Color startColor, Color endColor, Point startPoint, Point endPoint)
		{
			this.FillGradient(rect, startColor, endColor, startPoint, endPoint);
		}

		/// <summary>
		/// The fill uses GDI+ instead of the HDC. Suspend gives the Graphics back to GDI+, which
		/// cannot draw while its HDC is held, and Resume retakes the HDC in finally. The gradient
		/// runs from startPoint to endPoint, independently of the rectangle.
		/// </summary>
		public virtual void FillGradientRect(int x, int y, int width, int height, Color startColor, Color endColor, Point startPoint, Point endPoint)
		{
			Graphics graphic = this.Suspend();
			try
			{
				Brush linearGradientBrush = new LinearGradientBrush(startPoint, endPoint, startColor, endColor);
				graphic.FillRectangle(linearGradientBrush, x, y, width, height);
				linearGradientBrush.Dispose();
			}
			finally
			{
				this.Resume(graphic);
			}
		}

		void VelneNo.Common.IPainter.FillGradientRect(int x, int y, int width, int height, Color startColor, Color endColor, Point startPoint, Point endPoint)
		{
			this.FillGradientRect(x, y, width, height, startColor, endColor, startPoint, endPoint);
		}

		/// <summary>
		/// Draws a theme part straight onto the HDC with no clip rectangle, under whatever
		/// transform is set on it.
		/// </summary>
		public virtual void DrawThemeBackground(IntPtr theme, int partId, int stateId, Rectangle rect)
		{
			VelneNo.Common.ThemeNative.ThemeRect themeRect = new VelneNo.Common.ThemeNative.ThemeRect(rect);
			VelneNo.Common.ThemeNative.DrawThemeBackground(theme, this.hdc, partId, stateId, ref themeRect, IntPtr.Zero);
		}

		void VelneNo.Common.IPainter.DrawThemeBackground(IntPtr theme, int partId, int stateId, Rectangle rect)
		{
			this.DrawThemeBackground(theme, partId, stateId, rect);
		}

		public void DrawFrame(Rectangle rect)
		{
			this.DrawEdge(rect.Left, rect.Top, rect.Width, rect.Height);
		}

		void VelneNo.Common.IPainter.DrawFrame(Rectangle rect)
		{
			this.DrawFrame(rect);
		}

		/// <summary>
		/// Width and height grow by one before framing with the back-color brush, the same
		/// inclusive-edge convention DrawRoundRect uses for right, bottom and the ellipse size.
		/// </summary>
		public virtual void DrawEdge(int x, int y, int width, int height)
		{
			VelneNo.Common.ThemeNative.FrameRect(this.hdc, x, y, width + 1, height + 1, this.brush);
		}

		void VelneNo.Common.IPainter.DrawEdge(int x, int y, int width, int height)
		{
			this.DrawEdge(x, y, width, height);
		}

		public virtual void DrawRoundRect(int left, int top, int right, int bottom, int ellipseWidth, int ellipseHeight)
		{
			VelneNo.Common.ThemeNative.RoundRect(this.hdc, left, top, right + 1, bottom + 1, ellipseWidth + 1, ellipseHeight + 1);
		}

		void VelneNo.Common.IPainter.DrawRoundRect(int left, int top, int right, int bottom, int ellipseWidth, int ellipseHeight)
		{
			this.DrawRoundRect(left, top, right, bottom, ellipseWidth, ellipseHeight);
		}

		/// <summary>
		/// Draws four dotted lines around the box. Each dotted line stops before its end point, so
		/// the pixel at (x + width, y + height) is never set.
		/// </summary>
		public virtual void DrawBox(int x, int y, int width, int height, Color color)
		{
			this.DrawDottedLine(x, y, x + width, y, color);
			this.DrawDottedLine(x, y, x, y + height, color);
			this.DrawDottedLine(x + width, y, x + width, y + height, color);
			this.DrawDottedLine(x, y + height, x + width, y + height, color);
		}

		void VelneNo.Common.IPainter.DrawBox(int x, int y, int width, int height, Color color)
		{
			this.DrawBox(x, y, width, height, color);
		}

		public void DrawBox(Rectangle rect, Color color)
		{
			this.DrawBox(rect.Left, rect.Top, rect.Width, rect.Height, color);
		}

		void VelneNo.Common.IPainter.DrawBox(Rectangle rect, Color color)
		{
			this.DrawBox(rect, color);
		}

		public void DrawNineSlice(Rectangle rect, Rectangle sourceRect, Rectangle margins, Bitmap bitmap)
		{
		}

		void VelneNo.Common.IPainter.DrawNineSlice(Rectangle rect, Rectangle sourceRect, Rectangle margins, Bitmap bitmap)
		{
			this.DrawNineSlice(rect, sourceRect, margins, bitmap);
		}

		/// <summary>
		/// A null image list draws nothing. The value 4294967295 cast to int is -1, and that is
		/// passed for both color arguments of ImageList_DrawEx.
		/// </summary>
		public virtual void DrawImage(ImageList images, int index, Rectangle rect)
		{
			if (images == null)
			{
				return;
			}
			uint none = 4294967295;
			VelneNo.Common.ThemeNative.ImageList_DrawEx(images.Handle, index, this.hdc, rect.Left, rect.Top, rect.Width, rect.Height, (int)none, (int)none, 1);
		}

		void VelneNo.Common.IPainter.DrawImage(ImageList images, int index, Rectangle rect)
		{
			this.DrawImage(images, index, rect);
		}

		public void DrawImageAttributes(ImageList images, int index, Rectangle rect, int sourceX, int sourceY, int sourceWidth, int sourceHeight, GraphicsUnit unit, ImageAttributes attributes)
		{
		}

		void VelneNo.Common.IPainter.DrawImageAttributes(ImageList images, int index, Rectangle rect, int sourceX, int sourceY, int sourceWidth, int sourceHeight, GraphicsUnit unit, ImageAttributes attributes)
		{
			this.DrawImageAttributes(images, index, rect, sourceX, sourceY, sourceWidth, sourceHeight, unit, attributes);
		}

		/// <summary>
		/// Horizontal and vertical lines get their end moved one pixel further because LineTo
		/// leaves out its final point. For (5,5) to (5,10) the call goes to (5,11), so pixels 5
		/// through 10 are drawn. Equal end points become a line to (x+1, y+1).
		/// </summary>
		public virtual void DrawLine(int x1, int y1, int x2, int y2)
		{
			VelneNo.Common.ThemeNative.MoveToEx(this.hdc, x1, y1, IntPtr.Zero);
			if (x1 == x2)
			{
				y2++;
			}
			if (y1 == y2)
			{
				x2++;
			}
			VelneNo.Common.ThemeNative.LineTo(this.hdc, x2, y2);
		}

		void VelneNo.Common.IPainter.DrawLine(int x1, int y1, int x2, int y2)
		{
			this.DrawLine(x1, y1, x2, y2);
		}

		/// <summary>
		/// A temporary pen of the given style and width is created and selected around DrawLine,
		/// then unselected and deleted, so the current pen is unchanged.
		/// </summary>
		public virtual void DrawStyledLine(int x1, int y1, int x2, int y2, Color color, int width, DashStyle style)
		{
			IntPtr linePen = VelneNo.Common.ThemeNative.CreatePen(this.ToPenStyle(style), width, VelneNo.Common.ThemeNative.ToColorRef(color));
			IntPtr previousPen = VelneNo.Common.ThemeNative.SelectObject(this.hdc, linePen);
			this.DrawLine(x1, y1, x2, y2);
			VelneNo.Common.ThemeNative.SelectObject(this.hdc, previousPen);
			VelneNo.Common.ThemeNative.DeleteObject(linePen);
		}

		void VelneNo.Common.IPainter.DrawStyledLine(int x1, int y1, int x2, int y2, Color color, int width, DashStyle style)
		{
			this.DrawStyledLine(x1, y1, x2, y2, color, width, style);
		}

		/// <summary>
		/// Sets every second pixel from the start point up to, but not including, the end. For x1 0
		/// and x2 5 that is x 0, 2 and 4. Only vertical or horizontal lines whose end lies beyond
		/// the start draw anything.
		/// </summary>
		public virtual void DrawDottedLine(int x1, int y1, int x2, int y2, Color color)
		{
			int offset = 0;
			if (x1 == x2)
			{
				while (offset < y2 - y1)
				{
					VelneNo.Common.ThemeNative.SetPixel(this.hdc, x1, offset + y1, color);
					offset = offset + 2;
				}
				return;
			}
			if (y1 == y2)
			{
				while (offset < x2 - x1)
				{
					VelneNo.Common.ThemeNative.SetPixel(this.hdc, offset + x1, y1, color);
					offset = offset + 2;
				}
			}
		}

		void VelneNo.Common.IPainter.DrawDottedLine(int x1, int y1, int x2, int y2, Color color)
		{
			this.DrawDottedLine(x1, y1, x2, y2, color);
		}

		/// <summary>
		/// Style and side flags are combined with the caller's extra flags, and rect is passed by
		/// reference to the native DrawEdge.
		/// </summary>
		void VelneNo.Common.IPainter.DrawBorder3D(ref Rectangle rect, Border3DStyle style, Border3DSide sides, int flags)
		{
			VelneNo.Common.ThemeNative.DrawEdge(this.hdc, ref rect, this.ToEdgeStyle(style), this.ToEdgeFlags(sides) | flags);
		}

		void VelneNo.Common.IPainter.DrawBorder3D(ref Rectangle rect, Border3DStyle style, Border3DSide sides)
		{
			this.DrawBorder3D(ref rect, style, sides, 0);
		}

		/// <summary>
		/// Draws a wavy underline along the bottom of rect with a period of 6 pixels. The span is
		/// widened to multiples of 6, and the point count is forced to at least 4 and to 4 + 3k, so
		/// the line starts and ends on a high point. Example: Left 7, Right 20 and Bottom 30 give
		/// left 6, right 24 and (24-6)&gt;&gt;1 = 9, rounded up to 10 points at x 6, 8, ..., 24,
		/// with y cycling 27, 29, 31.
		/// </summary>
		public virtual void DrawZigzag(Rectangle rect, Color color)
		{
			int left = rect.Left - rect.Left % 6;
			int remainder = rect.Right % 6;
			int right = (remainder != 0 ? rect.Right + (6 - remainder) : rect.Right);
			int count = right - left >> 1;
			if (count < 4)
			{
				count = 4;
			}
			else
			{
				remainder = (count - 4) / 3;
				if ((count - 4) % 3 != 0)
				{
					remainder++;
				}
				count = 4 + remainder * 3;
			}
			Point[] points = new Point[count];
			for (int i = 0; i < count; i++)
			{
				points[i].X = left + i * 2;
				points[i].Y = rect.Bottom - 1;
				switch (i % 3)
				{
					case 0:
					{
						points[i].Y = points[i].Y - 2;
						break;
					}
					case 2:
					{
						points[i].Y = points[i].Y + 2;
						break;
					}
					default:
					{
						// Index 1 of each group keeps bottom - 1; continue here has the same
						// effect as break.
						continue;
					}
				}
			}
			IntPtr linePen = VelneNo.Common.ThemeNative.CreatePen(0, 1, VelneNo.Common.ThemeNative.ToColorRef(color));
			IntPtr previousPen = VelneNo.Common.ThemeNative.SelectObject(this.hdc, linePen);
			VelneNo.Common.ThemeNative.Polyline(this.hdc, points, count);
			VelneNo.Common.ThemeNative.SelectObject(this.hdc, previousPen);
			VelneNo.Common.ThemeNative.DeleteObject(linePen);
		}

		void VelneNo.Common.IPainter.DrawZigzag(Rectangle rect, Color color)
		{
			this.DrawZigzag(rect, color);
		}

		/// <summary>
		/// Draws the points with Polygon, so the shape is closed and filled with the brush field
		/// selected after ChangeBackColor(color). It is outlined by a temporary one-pixel pen of
		/// color, which is deleted afterwards, and the back color is not restored. Null points draw
		/// nothing.
		/// </summary>
		public virtual void DrawPolyline(Point[] points, Color color)
		{
			if (points == null)
			{
				return;
			}
			this.ChangeBackColor(color);
			IntPtr previousBrush = VelneNo.Common.ThemeNative.SelectObject(this.hdc, this.brush);
			IntPtr linePen = VelneNo.Common.ThemeNative.CreatePen(0, 1, VelneNo.Common.ThemeNative.ToColorRef(color));
			IntPtr previousPen = VelneNo.Common.ThemeNative.SelectObject(this.hdc, linePen);
			VelneNo.Common.ThemeNative.Polygon(this.hdc, points, points.Length);
			VelneNo.Common.ThemeNative.SelectObject(this.hdc, previousBrush);
			VelneNo.Common.ThemeNative.SelectObject(this.hdc, previousPen);
			VelneNo.Common.ThemeNative.DeleteObject(linePen);
		}

		void VelneNo.Common.IPainter.DrawPolyline(Point[] points, Color color)
		{
			this.DrawPolyline(points, color);
		}

		/// <summary>
		/// Overloads with no rectangle pass an empty rectangle at (x, y); -1 as charWidth leaves
		/// the spacing to the font.
		/// </summary>
		public void DrawText(string text, int length, int x, int y)
		{
			this.DrawText(text, length, new Rectangle(x, y, 0, 0), x, y, false, false, -1);
		}

		void VelneNo.Common.IPainter.DrawText(string text, int length, int x, int y)
		{
			this.DrawText(text, length, x, y);
		}

		public void DrawText(string text, int length, int x, int y, bool clipped, bool opaque)
		{
			this.DrawText(text, length, new Rectangle(x, y, 0, 0), x, y, clipped, opaque, -1);
		}

		void VelneNo.Common.IPainter.DrawText(string text, int length, int x, int y, bool clipped, bool opaque)
		{
			this.DrawText(text, length, x, y, clipped, opaque);
		}

		public void DrawText(string text, int length, Rectangle rect)
		{
			this.DrawText(text, length, rect, rect.Left, rect.Top, false, false, -1);
		}

		void VelneNo.Common.IPainter.DrawText(string text, int length, Rectangle rect)
		{
			this.DrawText(text, length, rect);
		}

		public void DrawText(string text, int length, Rectangle rect, bool clipped, bool opaque)
		{
			this.DrawText(text, length, rect, rect.Left, rect.Top, clipped, opaque, -1);
		}

		void VelneNo.Common.IPainter.DrawText(string text, int length, Rectangle rect, bool clipped, bool opaque)
		{
			this.DrawText(text, length, rect, clipped, opaque);
		}

		public void DrawText(string text, int length, Rectangle rect, bool clipped, bool opaque, int charWidth)
		{
			this.DrawText(text, length, rect, rect.Left, rect.Top, clipped, opaque, charWidth);
		}

		public void DrawText(string text, int length, Rectangle rect, int x, int y, bool clipped, bool opaque)
		{
			this.DrawText(text, length, rect, x, y, clipped, opaque, -1);
		}

		void VelneNo.Common.IPainter.DrawText(string text, int length, Rectangle rect, int x, int y, bool clipped, bool opaque)
		{
			this.DrawText(text, length, rect, x, y, clipped, opaque);
		}

		/// <summary>
		/// When charWidth is positive, a shared advance array with that width for every character
		/// forces fixed spacing; its size is length, or text.Length when length is negative.
		/// Clipping and opaque fill against rect map to flags 4 and 2, which can be combined.
		/// </summary>
		public virtual void DrawText(string text, int length, Rectangle rect, int x, int y, bool clipped, bool opaque, int charWidth)
		{
			if (text == null)
			{
				return;
			}
			VelneNo.Common.ThemeNative.ExtTextOut(this.hdc, rect, x, y, (clipped ? 4 : 0) | (opaque ? 2 : 0), text, length, (charWidth > 0 ? this.GetCacheBuffer((length < 0 ? text.Length : length), charWidth) : null));
		}

		void VelneNo.Common.IPainter.DrawText(string text, int length, Rectangle rect, int x, int y, bool clipped, bool opaque, int charWidth)
		{
			this.DrawText(text, length, rect, x, y, clipped, opaque, charWidth);
		}

		/// <summary>
		/// Uses the flags built by ApplyStringFormat. A length of -1 draws the whole string,
		/// otherwise the first length characters, and Substring throws if length exceeds the text.
		/// rect is a copy, so any change the native call makes to it does not reach the caller.
		/// </summary>
		public virtual void DrawTextLimited(string text, int length, Rectangle rect)
		{
			if (text == null)
			{
				return;
			}
			string str = (length == -1 ? text : text.Substring(0, length));
			VelneNo.Common.ThemeNative.DrawText(this.hdc, str, str.Length, ref rect, this.textFormat);
		}

		void VelneNo.Common.IPainter.DrawTextLimited(string text, int length, Rectangle rect)
		{
			this.DrawTextLimited(text, length, rect);
		}

		/// <summary>
		/// Converts width and height to the right and bottom edges the native call takes; for
		/// example, x 10 and width 5 give right 15.
		/// </summary>
		public virtual void IntersectClip(int x, int y, int width, int height)
		{
			VelneNo.Common.ThemeNative.IntersectClipRect(this.hdc, x, y, x + width, y + height);
		}

		void VelneNo.Common.IPainter.IntersectClip(int x, int y, int width, int height)
		{
			this.IntersectClip(x, y, width, height);
		}

		public virtual void ExcludeClip(int x, int y, int width, int height)
		{
			VelneNo.Common.ThemeNative.ExcludeClipRect(this.hdc, x, y, x + width, y + height);
		}

		void VelneNo.Common.IPainter.ExcludeClip(int x, int y, int width, int height)
		{
			this.ExcludeClip(x, y, width, height);
		}

		public void IntersectClip(Rectangle rect)
		{
			this.IntersectClip(rect.Left, rect.Top, rect.Width, rect.Height);
		}

		void VelneNo.Common.IPainter.IntersectClip(Rectangle rect)
		{
			this.IntersectClip(rect);
		}

		public void ExcludeClip(Rectangle rect)
		{
			this.ExcludeClip(rect.Left, rect.Top, rect.Width, rect.Height);
		}

		void VelneNo.Common.IPainter.ExcludeClip(Rectangle rect)
		{
			this.ExcludeClip(rect);
		}

		/// <summary>
		/// Returns a new region handle that the caller owns. It starts as rect and is then filled
		/// with the HDC's clip region by GetClipRgn, and passing it to SetClipRegion restores the
		/// clip and frees it.
		/// </summary>
		public virtual IntPtr GetClipRegion(Rectangle rect)
		{
			IntPtr region = VelneNo.Common.ThemeNative.CreateRectRgn(rect);
			VelneNo.Common.ThemeNative.GetClipRgn(this.hdc, region);
			return region;
		}

		IntPtr VelneNo.Common.IPainter.GetClipRegion(Rectangle rect)
		{
			return this.GetClipRegion(rect);
		}

		/// <summary>
		/// Takes ownership of region: it is selected as the clip and then deleted, so the caller
		/// must not use the handle again.
		/// </summary>
		public virtual void SetClipRegion(IntPtr region)
		{
			VelneNo.Common.ThemeNative.SelectClipRgn(this.hdc, region);
			VelneNo.Common.ThemeNative.DeleteObject(region);
		}

		/// <summary>
		/// Zero unless attached.
		/// </summary>
		public IntPtr GetDeviceContextHandle()
		{
			return this.hdc;
		}
	}
}
