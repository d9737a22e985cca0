// Stand-in for Apple's CoreImage: images as colour functions over the plane (origin bottom left, colours
// premultiplied), made from a colour, from TIFF data or by the blend-with-alpha-mask filter, and a context
// that renders a rectangle of one into a CGImage.
using System;
using System.Numerics;
using System.Runtime.InteropServices;
using CoreGraphics;
using Foundation;

namespace CoreImage
{
    public class CIColor : NSObject
    {
        internal Vector4 Premultiplied { get; }

        public CIColor( NFloat red , NFloat green , NFloat blue , NFloat alpha )
        {
            var a = (float)alpha;
            Premultiplied = new Vector4( (float)red * a , (float)green * a , (float)blue * a , a );
        }
    }

    public class CIImage : NSObject
    {
        /// <summary>Premultiplied colour of the pixel at (x, y).</summary>
        internal Func< int , int , Vector4 > Sample { get; }

        internal CIImage( Func< int , int , Vector4 > sample )
        {
            Sample = sample;
        }

        /// <summary>An image of infinite extent in one colour.</summary>
        public CIImage( CIColor color ) : this( ( x , y ) => color.Premultiplied )
        {
        }

        /// <summary>The image that the TIFF data holds, its bottom left pixel at (0, 0).</summary>
        public CIImage( NSData data )
        {
            var image = Tiff.Decode( data.Content ) ?? throw new ArgumentException( "the data holds no image the stand-in reads" , nameof( data ) );
            int width = (int)image.Width, height = (int)image.Height;
            Sample = ( x , y ) => x >= 0 && y >= 0 && x < width && y < height ? image.Read( x , height - 1 - y ) : Vector4.Zero;
        }

        public static CIImage EmptyImage => new CIImage( ( x , y ) => Vector4.Zero );
    }

    public abstract class CIFilter : NSObject
    {
        public abstract CIImage OutputImage { get; }
    }

    /// <summary>Input image where the mask's alpha is 1, background where it is 0, mixed in between.</summary>
    public class CIBlendWithAlphaMask : CIFilter
    {
        public CIImage InputImage { get; set; }
        public CIImage BackgroundImage { get; set; }
        public CIImage MaskImage { get; set; }

        public override CIImage OutputImage
        {
            get
            {
                CIImage input = InputImage, background = BackgroundImage, mask = MaskImage;
                return new CIImage( ( x , y ) =>
                {
                    var m = mask.Sample( x , y ).W;
                    return input.Sample( x , y ) * m + background.Sample( x , y ) * ( 1 - m );
                } );
            }
        }
    }

    public class CIContextOptions
    {
    }

    public class CIContext : NSObject
    {
        public CIContext( CIContextOptions options )
        {
        }

        /// <summary>Renders the rectangle of the image into RGBA pixels.</summary>
        public CGImage CreateCGImage( CIImage image , CGRect fromRectangle )
        {
            int left = (int)Math.Floor( (double)fromRectangle.X ), bottom = (int)Math.Floor( (double)fromRectangle.Y );
            int width = (int)Math.Round( (double)fromRectangle.Width ), height = (int)Math.Round( (double)fromRectangle.Height );
            var layout = new PixelLayout( CGBitmapFlags.PremultipliedLast );
            var pixels = new byte[ width * height * 4 ];
            for( int row = 0 ; row < height ; row++ )
            {
                for( int col = 0 ; col < width ; col++ )
                    layout.Write( pixels , ( row * width + col ) * 4 , image.Sample( left + col , bottom + height - 1 - row ) );
            }

            return new CGImage( width , height , 8 , 32 , width * 4 , CGColorSpace.CreateSrgb() , CGImageAlphaInfo.PremultipliedLast ,
                new CGDataProvider( pixels ) , null , false , CGColorRenderingIntent.Default );
        }
    }
}
