/*
 * Draws a two-colour rectangular gradient by calling the native GradientFill in coredll.dll on the
 * device context of a Graphics. Fill builds two corner vertices, the top-left with the start
 * colour and the bottom-right with the end colour. One GRADIENT_RECT refers to those corners by
 * index. The fill direction is passed through as the gradient mode.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace Microsoft.Drawing
{
	[StructLayout(LayoutKind.Sequential)]
	public struct TRIVERTEX
	{
		public int x;
		public int y;
		public ushort Red;
		public ushort Green;
		public ushort Blue;
		public ushort Alpha;

		public TRIVERTEX(int x, int y, Color color)
			: this(x, y, color.R, color.G, color.B, color.A)
			{
			}

		public TRIVERTEX(int x, int y, ushort red, ushort green, ushort blue, ushort alpha)
		{
			this.x = x;
			this.y = y;
			// The native call expects 16-bit colour channels, so each 8-bit value is shifted up:
			// 255 becomes 0xFF00 and 128 becomes 0x8000.
			this.Red = (ushort)(red << 8);
			this.Green = (ushort)(green << 8);
			this.Blue = (ushort)(blue << 8);
			this.Alpha = (ushort)(alpha << 8);
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct GRADIENT_RECT
	{
		public uint UpperLeft;
		public uint LowerRight;

		public GRADIENT_RECT(uint ul, uint lr)
		{
			this.UpperLeft = ul;
			this.LowerRight = lr;
		}
	}
	public sealed class Win32Helper
	{
		public const int GRADIENT_FILL_RECT_H = 0;
		public const int GRADIENT_FILL_RECT_V = 1;

		[DllImport("coredll.dll", EntryPoint = "GradientFill", SetLastError = true)]
		public extern static bool GradientFill(
			IntPtr hdc,
			// object to draw on 
			TRIVERTEX[] pVertex,
			// array of TRIVERTEX structures that contain 
			// vertex information
			uint dwNumVertex,
			// number of vertex structures in the array
			GRADIENT_RECT[] pMesh,
			// address of array of GRADIENT_TRIANGLE 
			// or GRADIENT_RECT structures
			uint dwNumMesh,
			// number of GRADIENT_TRIANGLE or GRADIENT_RECT 
			// structures in the array
			uint dwMode
			// gradient-fill mode
			);
	}

	public sealed class GradientFill
	{
		public static bool Fill(Graphics gr, Rectangle rc, Color startColor, Color endColor,
			FillDirection fillDir)
		{
			var v = new TRIVERTEX[2]
			{
			    new TRIVERTEX(rc.X, rc.Y, startColor),
			    new TRIVERTEX(rc.Right, rc.Bottom, endColor)
			};

			// Indices 0 and 1 point at the upper-left and lower-right entries of v.
			GRADIENT_RECT[] gr_rt = new GRADIENT_RECT[] { new GRADIENT_RECT(0, 1) };

			var hDc = gr.GetHdc();
			// The numeric value of fillDir is passed straight through as the mode, compared
			// against GRADIENT_FILL_RECT_H (0) and GRADIENT_FILL_RECT_V (1).
			var b = Win32Helper.GradientFill(
				hDc,
				v, (uint)v.Length,
				gr_rt, (uint)gr_rt.Length,
				(uint)fillDir);
			// The device context is released right after the call; the Graphics cannot be drawn on
			// while its HDC is held.
			gr.ReleaseHdc(hDc);

			return b;
		}
	}
}
