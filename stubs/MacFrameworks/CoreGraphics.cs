// Stand-in for Apple's CoreGraphics: points, sizes and rectangles in nfloat, images that hold their 8-bit
// RGB(A) pixel bytes (RGBA, ARGB or, with ByteOrder32Little, BGRA/ABGR), data providers, the sRGB colour
// space and a bitmap context that draws images into its own pixels (nearest-pixel scaling, source-over
// blending, origin at the bottom left as in Quartz).
using System;
using System.Numerics;
using System.Runtime.InteropServices;
using Foundation;

namespace CoreGraphics
{
    public struct CGPoint
    {
        public NFloat X { get; set; }
        public NFloat Y { get; set; }

        public CGPoint( NFloat x , NFloat y )
        {
            X = x;
            Y = y;
        }
    }

    public struct CGSize
    {
        public NFloat Width { get; set; }
        public NFloat Height { get; set; }

        public CGSize( NFloat width , NFloat height )
        {
            Width = width;
            Height = height;
        }
    }

    public struct CGRect
    {
        public NFloat X { get; set; }
        public NFloat Y { get; set; }
        public NFloat Width { get; set; }
        public NFloat Height { get; set; }

        public CGRect( NFloat x , NFloat y , NFloat width , NFloat height )
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public CGRect( CGPoint location , CGSize size ) : this( location.X , location.Y , size.Width , size.Height )
        {
        }
    }

    public enum CGImageAlphaInfo : uint
    {
        None, PremultipliedLast, PremultipliedFirst, Last, First, NoneSkipLast, NoneSkipFirst
    }

    [Flags]
    public enum CGBitmapFlags : uint
    {
        None = 0, PremultipliedLast = 1, PremultipliedFirst = 2, Last = 3, First = 4, NoneSkipLast = 5, NoneSkipFirst = 6,
        AlphaInfoMask = 0x1F, ByteOrder32Little = 0x2000, ByteOrderMask = 0x7000
    }

    public enum CGColorRenderingIntent
    {
        Default
    }

    public class CGColorSpace : IDisposable
    {
        private CGColorSpace( )
        {
        }

        public static CGColorSpace CreateSrgb( ) => new CGColorSpace();

        public void Dispose( )
        {
        }
    }

    public class CGDataProvider : IDisposable
    {
        internal byte[] Bytes { get; }

        public CGDataProvider( byte[] buffer )
        {
            Bytes = buffer;
        }

        /// <summary>A copy of the provider's bytes.</summary>
        public NSData CopyData( ) => new NSData( (byte[])Bytes.Clone() );

        public void Dispose( )
        {
        }
    }

    /// <summary>Where the colour bytes sit in a pixel, worked out from the bitmap flags.</summary>
    internal readonly struct PixelLayout
    {
        public readonly int R, G, B, A, BytesPerPixel;
        public readonly bool Premultiplied;

        public PixelLayout( CGBitmapFlags flags )
        {
            var alpha = (CGImageAlphaInfo)( flags & CGBitmapFlags.AlphaInfoMask );
            var first = alpha == CGImageAlphaInfo.PremultipliedFirst || alpha == CGImageAlphaInfo.First || alpha == CGImageAlphaInfo.NoneSkipFirst;
            var hasAlpha = alpha >= CGImageAlphaInfo.PremultipliedLast && alpha <= CGImageAlphaInfo.First;
            Premultiplied = alpha == CGImageAlphaInfo.PremultipliedLast || alpha == CGImageAlphaInfo.PremultipliedFirst;
            BytesPerPixel = alpha == CGImageAlphaInfo.None ? 3 : 4;
            int c = first ? 1 : 0;
            R = c; G = c + 1; B = c + 2;
            A = !hasAlpha ? -1 : first ? 0 : 3;
            if( ( flags & CGBitmapFlags.ByteOrderMask ) == CGBitmapFlags.ByteOrder32Little )
            {
                R = 3 - R; G = 3 - G; B = 3 - B;
                A = A < 0 ? -1 : 3 - A;
            }
        }

        /// <summary>Premultiplied colour (0..1) of the pixel at offset.</summary>
        public Vector4 Read( byte[] pixels , int offset )
        {
            var a = A < 0 ? 1f : pixels[ offset + A ] / 255f;
            var c = new Vector4( pixels[ offset + R ] / 255f , pixels[ offset + G ] / 255f , pixels[ offset + B ] / 255f , a );
            return Premultiplied ? c : new Vector4( c.X * a , c.Y * a , c.Z * a , a );
        }

        public void Write( byte[] pixels , int offset , Vector4 c )
        {
            var a = Math.Clamp( c.W , 0f , 1f );
            var k = Premultiplied || a == 0 ? 1f : 1f / a;
            pixels[ offset + R ] = ToByte( c.X * k );
            pixels[ offset + G ] = ToByte( c.Y * k );
            pixels[ offset + B ] = ToByte( c.Z * k );
            if( A >= 0 )
                pixels[ offset + A ] = ToByte( a );
        }

        private static byte ToByte( float v ) => (byte)Math.Round( Math.Clamp( v , 0f , 1f ) * 255f );
    }

    public class CGImage : IDisposable
    {
        public nint Width { get; }
        public nint Height { get; }
        public nint BitsPerComponent { get; }
        public nint BitsPerPixel { get; }
        public nint BytesPerRow { get; }
        public CGColorSpace ColorSpace { get; }
        public CGBitmapFlags BitmapInfo { get; }
        public CGDataProvider DataProvider { get; }
        internal PixelLayout Layout { get; }

        public CGImage( int width , int height , int bitsPerComponent , int bitsPerPixel , int bytesPerRow , CGColorSpace colorSpace ,
            CGImageAlphaInfo alphaInfo , CGDataProvider provider , NFloat[] decode , bool shouldInterpolate , CGColorRenderingIntent intent )
            : this( width , height , bitsPerComponent , bitsPerPixel , bytesPerRow , colorSpace , (CGBitmapFlags)alphaInfo , provider , decode , shouldInterpolate , intent )
        {
        }

        public CGImage( int width , int height , int bitsPerComponent , int bitsPerPixel , int bytesPerRow , CGColorSpace colorSpace ,
            CGBitmapFlags bitmapFlags , CGDataProvider provider , NFloat[] decode , bool shouldInterpolate , CGColorRenderingIntent intent )
        {
            Layout = new PixelLayout( bitmapFlags );
            if( bitsPerComponent != 8 || bitsPerPixel != Layout.BytesPerPixel * 8 )
                throw new NotSupportedException( "the stand-in holds 8-bit RGB(A) pixels only" );
            if( provider.Bytes.Length < (long)bytesPerRow * height )
                throw new ArgumentException( "the provider holds fewer bytes than the image needs" , nameof( provider ) );

            Width = width;
            Height = height;
            BitsPerComponent = bitsPerComponent;
            BitsPerPixel = bitsPerPixel;
            BytesPerRow = bytesPerRow;
            ColorSpace = colorSpace;
            BitmapInfo = bitmapFlags;
            DataProvider = provider;
        }

        /// <summary>Premultiplied colour of the pixel in column x of row (rows counted from the top).</summary>
        internal Vector4 Read( int x , int row ) => Layout.Read( DataProvider.Bytes , (int)( row * BytesPerRow ) + x * Layout.BytesPerPixel );

        /// <summary>This image drawn at another size (the image itself when the size is the same).</summary>
        internal CGImage Scaled( int width , int height )
        {
            if( width == Width && height == Height )
                return this;

            using( var context = CGBitmapContext.CreateRgba( width , height ) )
            {
                context.DrawImage( new CGRect( 0 , 0 , width , height ) , this );
                return context.ToImage();
            }
        }

        public void Dispose( )
        {
        }
    }

    public class CGBitmapContext : IDisposable
    {
        private readonly byte[] _pixels;
        private readonly int _width, _height, _bytesPerRow;
        private readonly CGColorSpace _colorSpace;
        private readonly CGBitmapFlags _bitmapInfo;
        private readonly PixelLayout _layout;

        /// <summary>The stand-in always keeps the context's pixels itself: data must be IntPtr.Zero.</summary>
        public CGBitmapContext( IntPtr data , nint width , nint height , nint bitsPerComponent , nint bytesPerRow , CGColorSpace colorSpace , CGBitmapFlags bitmapInfo )
        {
            if( data != IntPtr.Zero || bitsPerComponent != 8 )
                throw new NotSupportedException( "the stand-in draws into its own 8-bit pixels only" );

            _width = (int)width;
            _height = (int)height;
            _bytesPerRow = (int)bytesPerRow;
            _colorSpace = colorSpace;
            _bitmapInfo = bitmapInfo;
            _layout = new PixelLayout( bitmapInfo );
            _pixels = new byte[ _bytesPerRow * _height ];
        }

        internal static CGBitmapContext CreateRgba( int width , int height ) =>
            new CGBitmapContext( IntPtr.Zero , width , height , 8 , width * 4 , CGColorSpace.CreateSrgb() , CGBitmapFlags.PremultipliedLast );

        public void DrawImage( CGRect rect , CGImage image )
        {
            DrawImage( rect , image , new CGRect( 0 , 0 , image.Width , image.Height ) , 1f , false );
        }

        /// <summary>
        /// Draws the part srcRect of image (pixels, origin bottom left) into rect (origin bottom left), the nearest source
        /// pixel for each destination pixel, scaled by fraction, blended source-over (or copied).
        /// </summary>
        internal void DrawImage( CGRect rect , CGImage image , CGRect srcRect , float fraction , bool copy )
        {
            double rx = rect.X, ry = rect.Y, rw = rect.Width, rh = rect.Height;
            if( rw <= 0 || rh <= 0 )
                return;

            int firstRow = Math.Max( 0 , (int)Math.Floor( _height - ry - rh ) ), lastRow = Math.Min( _height , (int)Math.Ceiling( _height - ry ) );
            int firstCol = Math.Max( 0 , (int)Math.Floor( rx ) ), lastCol = Math.Min( _width , (int)Math.Ceiling( rx + rw ) );
            for( int row = firstRow ; row < lastRow ; row++ )
            {
                var py = _height - row - 0.5;
                if( py < ry || py >= ry + rh )
                    continue;
                var srcRow = (int)image.Height - 1 - (int)Math.Floor( (double)srcRect.Y + ( py - ry ) / rh * (double)srcRect.Height );
                if( srcRow < 0 || srcRow >= image.Height )
                    continue;

                for( int col = firstCol ; col < lastCol ; col++ )
                {
                    var px = col + 0.5;
                    if( px < rx || px >= rx + rw )
                        continue;
                    var srcCol = (int)Math.Floor( (double)srcRect.X + ( px - rx ) / rw * (double)srcRect.Width );
                    if( srcCol < 0 || srcCol >= image.Width )
                        continue;

                    var offset = row * _bytesPerRow + col * _layout.BytesPerPixel;
                    var source = image.Read( srcCol , srcRow ) * fraction;
                    var result = copy ? source : source + _layout.Read( _pixels , offset ) * ( 1f - source.W );
                    _layout.Write( _pixels , offset , result );
                }
            }
        }

        /// <summary>A new image holding a copy of the context's pixels.</summary>
        public CGImage ToImage( ) => new CGImage( _width , _height , 8 , _layout.BytesPerPixel * 8 , _bytesPerRow , _colorSpace , _bitmapInfo ,
            new CGDataProvider( (byte[])_pixels.Clone() ) , null , false , CGColorRenderingIntent.Default );

        public void Dispose( )
        {
        }
    }
}
