using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Microsoft.Drawing
{
    public enum SourceConstantAlpha : byte
    {
        Transparent = 0,
        Opaque = 0xff
    };
    public enum BlendFlags : byte
    {
        Zero = 0
    };
    public enum BlendOperation : byte
    {
        AC_SRC_OVER = 0x00,
    };
    public enum AlphaFormat : byte
    {
        AC_SRC_ALPHA = 0x01
    };

    /// <summary>
    /// Interpolation mode used when scaling an image
    /// </summary>
    public enum InterpolationHint
    {
        InterpolationHintDefault,
        InterpolationHintNearestNeighbor,
        InterpolationHintBilinear,
        InterpolationHintAveraging,
        InterpolationHintBicubic
    }

    /// <summary>
    /// Defines the pixel format of the image
    /// </summary>
    public enum PixelFormatID
    {
        PixelFormatIndexed = 0x00010000,
        PixelFormatGDI = 0x00020000,
        PixelFormatAlpha = 0x00040000,
        PixelFormatPAlpha = 0x00080000,
        PixelFormatExtended = 0x00100000,
        PixelFormatCanonical = 0x00200000,
        PixelFormatUndefined = 0,
        PixelFormatDontCare = 0,
        /// <summary>
        /// Each value packs an index in the low byte, bits per pixel in the second byte and the
        /// flag bits above; for example 16bppRGB565 is 6 | 16 &lt;&lt; 8 | 0x00020000 = 0x00021006.
        /// </summary>
        PixelFormat1bppIndexed = (1 | (1 << 8) | PixelFormatIndexed | PixelFormatGDI),
        PixelFormat4bppIndexed = (2 | (4 << 8) | PixelFormatIndexed | PixelFormatGDI),
        PixelFormat8bppIndexed = (3 | (8 << 8) | PixelFormatIndexed | PixelFormatGDI),
        PixelFormat16bppRGB555 = (5 | (16 << 8) | PixelFormatGDI),
        PixelFormat16bppRGB565 = (6 | (16 << 8) | PixelFormatGDI),
        PixelFormat16bppARGB1555 = (7 | (16 << 8) | PixelFormatAlpha | PixelFormatGDI),
        PixelFormat24bppRGB = (8 | (24 << 8) | PixelFormatGDI),
        PixelFormat32bppRGB = (9 | (32 << 8) | PixelFormatGDI),
        PixelFormat32bppARGB = (10 | (32 << 8) | PixelFormatAlpha | PixelFormatGDI | PixelFormatCanonical),
        PixelFormat32bppPARGB = (11 | (32 << 8) | PixelFormatAlpha | PixelFormatPAlpha | PixelFormatGDI),
        PixelFormat48bppRGB = (12 | (48 << 8) | PixelFormatExtended),
        PixelFormat64bppARGB = (13 | (64 << 8) | PixelFormatAlpha | PixelFormatCanonical | PixelFormatExtended),
        PixelFormat64bppPARGB = (14 | (64 << 8) | PixelFormatAlpha | PixelFormatPAlpha | PixelFormatExtended),
        PixelFormatMax = 15
    }

    /// <summary>
    /// Buffer disposal flags used when creating an image in the shared image manager
    /// </summary>
    public enum BufferDisposalFlag
    {
        BufferDisposalFlagNone = 0x00,
        BufferDisposalFlagGlobalFree = 0x01,
        BufferDisposalFlagCoTaskMemFree = 0x02,
        BufferDisposalFlagUnmapView = 0x03
    }

    /// <summary>
    /// Fill direction when filling a bitmap
    /// </summary>
    public enum FillDirection
    {
        LeftToRight,
        TopToBottom
    }

    /// <summary>
    /// COM interface declared by its IID; the order of methods must follow the native vtable, and
    /// reordering them calls the wrong native method.
    /// </summary>
    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("327ABDA9-072B-11D3-9D7B-0000F81EF32E")]
    [ComImport]
    public interface IImage
    {
        /// <summary>
        /// Get the printer resolution of the bitmap
        /// </summary>        
        uint GetPhysicalDimension(out Size size);
        
        /// <summary>
        /// Retrieves an ImageInfo structure
        /// </summary>        
        uint GetImageInfo(out ImageInfo info);
        
        /// <summary>
        /// Sets ImageFlags based on the ImageFlags enum
        /// </summary>        
        uint SetImageFlags(uint flags);
        
        /// <summary>
        /// Draws the image
        /// </summary>        
        uint Draw( IntPtr hdc, ref Rectangle dstRect, IntPtr NULL);
        
        /// <summary>
        /// Not Implemented
        /// </summary>        
        uint PushIntoSink();
        
        /// <summary>
        /// Gets the thumbnail representing the image
        /// </summary>        
        uint GetThumbnail(uint thumbWidth, uint thumbHeight, out IImage thumbImage);
    }

    /// <summary>
    /// Marshaled to native code, so the field order and packing must match the native structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BitmapData
    {
        /// <summary>
        /// Width of the image
        /// </summary>        
        public uint Width;
        
        /// <summary>
        /// Height of the image
        /// </summary>        
        public uint Height;
        
        /// <summary>
        /// Stride of the image - number of bytes in each scan line 
        /// </summary>        
        public Int32 Stride;
        
        /// <summary>
        /// The pixel format of the bitmap
        /// </summary>        
        public PixelFormatID PixelFormat;
        
        /// <summary>
        /// Scan0 pointer to the first scan line
        /// </summary>        
        public IntPtr Scan0;
        
        /// <summary>
        /// Reserved for internal use
        /// </summary>        
        public IntPtr Reserved;
    }
    /// <summary>
    /// Four one-byte fields in native order; the enums above give their allowed values.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BlendFunction
    {
        public byte BlendOp;
        public byte BlendFlags;
        public byte SourceConstantAlpha;
        public byte AlphaFormat;
    };
 
    /// <summary>
    /// Image description filled by IImage.GetImageInfo
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ImageInfo
    {
    }

    /// <summary>
    /// The Imaging Component's factory, created by ImagingFactory.GetImaging
    /// </summary>
    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("327ABDA7-072B-11D3-9D7B-0000F81EF32E")]
    [ComImport]
    public interface IImagingFactory
    {
    }
}
