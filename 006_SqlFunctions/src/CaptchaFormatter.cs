/*
 * Draws the attribute text as a distorted image over a hatched background, adds random noise and
 * saves it as a JPEG to the file named by the single parameter, then returns an empty string. The
 * steps run in order: background, font sizing, text path, perspective warp, text fill, then noise
 * dots. The random generator is a field, so every call on one instance continues the same
 * sequence.
 */
using System;
using SqlFunctions;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace SqlFunctions
{
	[Serializable]
	internal class CaptchaFormatter : FormatterBase, 
		RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | captcha([filename])]' desc='Returns a captcha image.  If the file name is not defined the result will be streamed.'><ns prefix='Graphic'    name='http://www.melmetro.com/formatters/graphics' /><input name='filename' desc='The optional file name to write the image to.' /><output desc='The captcha.'/></mirorel:info>";
			return result;
		}

		public override string Format(string value, string[] parameters)
		{
			string captchaText = value;
			string fileName = "";
			// Exactly one parameter is taken as the file name. With none or several, the name
			// stays empty, and the method throws after drawing.
			if (parameters.Length == 1)
			{
				fileName = parameters[0];
			}
			Bitmap bitmap = new Bitmap(this.imageWidth, this.imageHeight, PixelFormat.Format32bppArgb);
			Graphics graphics = Graphics.FromImage(bitmap);
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			Rectangle rectangle = new Rectangle(0, 0, this.imageWidth, this.imageHeight);
			HatchBrush hatchBrush = new HatchBrush(HatchStyle.Weave, Color.LightGray, Color.White);
			graphics.FillRectangle(hatchBrush, rectangle);
			// Starts one point above the image height, so the first loop pass tries a size equal
			// to the height, which is 50 by default.
			float fontSize = (float)(rectangle.Height + 1);
			SizeF sizeF;
			Font font;
			// Shrinks the font by one point at a time until the measured text fits the rectangle
			// width, 140 pixels by default.
			do
			{
				fontSize -= 1f;
				font = new Font("Verdana", fontSize, FontStyle.Bold);
				sizeF = graphics.MeasureString(captchaText, font);
			}
			while (sizeF.Width > (float)rectangle.Width);
			// The final font is 5 points larger than the size that fit. The warp below pulls each
			// corner of the text inward.
			font = new Font("Verdana", fontSize + 5f, FontStyle.Bold);
			StringFormat stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;
			GraphicsPath graphicsPath = new GraphicsPath();
			graphicsPath.AddString(captchaText, font.FontFamily, (int)font.Style, font.Size, rectangle, stringFormat);
			float warpFactor = 4f;
			// Each corner of the text rectangle moves inward by a random amount up to a quarter of
			// the width or height: 35 and 12.5 pixels at the default size.
			PointF[] destPoints = new PointF[]
			{
				new PointF((float)this.random.Next(rectangle.Width) / warpFactor, (float)this.random.Next(rectangle.Height) / warpFactor),
				new PointF((float)rectangle.Width - (float)this.random.Next(rectangle.Width) / warpFactor, (float)this.random.Next(rectangle.Height) / warpFactor),
				new PointF((float)this.random.Next(rectangle.Width) / warpFactor, (float)rectangle.Height - (float)this.random.Next(rectangle.Height) / warpFactor),
				new PointF((float)rectangle.Width - (float)this.random.Next(rectangle.Width) / warpFactor, (float)rectangle.Height - (float)this.random.Next(rectangle.Height) / warpFactor)
			};
			Matrix matrix = new Matrix();
			matrix.Translate(0f, 0f);
			graphicsPath.Warp(destPoints, rectangle, matrix, WarpMode.Perspective, 0f);
			hatchBrush = new HatchBrush(HatchStyle.LargeConfetti, Color.LightSlateGray, Color.DarkGray);
			graphics.FillPath(hatchBrush, graphicsPath);
			int maxDimension = Math.Max(rectangle.Width, rectangle.Height);
			int i = 0;
			// Draws width times height divided by 30 dots, which is 233 for 140 by 50. Each dot's
			// sides are random below maxDimension divided by 50, which is 2 here, so each side is
			// 0 or 1 pixel.
			while (i < (int)((float)(rectangle.Width * rectangle.Height) / 30f))
			{
				int x = this.random.Next(rectangle.Width);
				int y = this.random.Next(rectangle.Height);
				int width = this.random.Next(maxDimension / 50);
				int height = this.random.Next(maxDimension / 50);
				graphics.FillEllipse(hatchBrush, x, y, width, height);
				i++;
			}
			font.Dispose();
			hatchBrush.Dispose();
			graphics.Dispose();
			// This check comes after drawing, so the image is built even when no file name was
			// given.
			if (fileName.Equals(""))
			{
				throw new NamedException("Captcha", "To use Captcha outside of web context, please provide a filename");
			}
			bitmap.Save(fileName, ImageFormat.Jpeg);
			string result = "";
			return result;
		}

		/// <summary>
		/// Canvas width in pixels. It is also the width the font must fit within.
		/// </summary>
		private int imageWidth = 140;

		private int imageHeight = 50;

		/// <summary>
		/// One generator per instance, used for both the warp corners and the noise dots.
		/// </summary>
		private Random random = new Random();
	}
}
