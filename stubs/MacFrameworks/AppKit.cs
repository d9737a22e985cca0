// Stand-in for Apple's AppKit: NSImage over a CGImage representation (drawing, focus, TIFF and CGImage
// views), NSColor, a fixed list of stand-in screens (NSScreen) and the system cursors (NSCursor) with their
// images and hot spots; the system shows the arrow cursor.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public enum NSCompositingOperation
    {
        Copy = 1,
        SourceOver = 2
    }

    /// <summary>Drawing destination of an image; the stand-in always draws into the image's own pixels.</summary>
    public class NSGraphicsContext : NSObject
    {
        private NSGraphicsContext( )
        {
        }
    }

    public class NSImage : NSObject
    {
        [ThreadStatic]
        private static Stack< KeyValuePair< NSImage , CGBitmapContext > > _focus;

        private CGImage _representation;

        /// <summary>An empty image (no pixels until something is drawn into it).</summary>
        public NSImage( CGSize size )
        {
            Size = size;
        }

        public NSImage( CGImage cgImage , CGSize size )
        {
            _representation = cgImage;
            Size = size;
        }

        public CGSize Size { get; }

        /// <summary>The image's pixels, null when it holds none.</summary>
        public CGImage CGImage => _representation;

        public CGRect AlignmentRect => new CGRect( 0 , 0 , Size.Width , Size.Height );

        /// <summary>The pixels as TIFF data (null for an image without pixels).</summary>
        public NSData AsTiff( ) => _representation == null ? null : new NSData( Tiff.Encode( _representation ) );

        /// <summary>The pixels at the size of the proposed rectangle (null for an image without pixels).</summary>
        public CGImage AsCGImage( ref CGRect proposedDestRect , NSGraphicsContext referenceContext , NSDictionary hints ) =>
            _representation?.Scaled( (int)Math.Round( (double)proposedDestRect.Width ) , (int)Math.Round( (double)proposedDestRect.Height ) );

        public NSObject Copy( ) => new NSImage( _representation , Size );

        /// <summary>Makes this image the destination of the following Draw calls on this thread.</summary>
        public void LockFocus( )
        {
            var context = CGBitmapContext.CreateRgba( (int)Math.Ceiling( (double)Size.Width ) , (int)Math.Ceiling( (double)Size.Height ) );
            if( _representation != null )
                context.DrawImage( AlignmentRect , _representation );

            _focus ??= new Stack< KeyValuePair< NSImage , CGBitmapContext > >();
            _focus.Push( new KeyValuePair< NSImage , CGBitmapContext >( this , context ) );
        }

        /// <summary>Ends drawing into this image: what was drawn becomes its pixels.</summary>
        public void UnlockFocus( )
        {
            var focus = _focus.Pop();
            using( focus.Value )
                _representation = focus.Value.ToImage();
        }

        /// <summary>Draws the part srcRect of this image (points) into dstRect of the focused image.</summary>
        public void Draw( CGRect dstRect , CGRect srcRect , NSCompositingOperation op , NFloat delta )
        {
            if( _focus == null || _focus.Count == 0 )
                throw new InvalidOperationException( "no image has the focus" );
            if( _representation == null )
                return;

            double scaleX = (double)_representation.Width / (double)Size.Width;
            double scaleY = (double)_representation.Height / (double)Size.Height;
            var pixelRect = new CGRect( (NFloat)( (double)srcRect.X * scaleX ) , (NFloat)( (double)srcRect.Y * scaleY ) ,
                (NFloat)( (double)srcRect.Width * scaleX ) , (NFloat)( (double)srcRect.Height * scaleY ) );

            _focus.Peek().Value.DrawImage( dstRect , _representation , pixelRect , (float)delta , op == NSCompositingOperation.Copy );
        }
    }

    public class NSColor : NSObject
    {
        public NFloat RedComponent { get; }
        public NFloat GreenComponent { get; }
        public NFloat BlueComponent { get; }

        private NSColor( NFloat red , NFloat green , NFloat blue )
        {
            RedComponent = red;
            GreenComponent = green;
            BlueComponent = blue;
        }

        public static NSColor FromCalibratedRgba( NFloat red , NFloat green , NFloat blue , NFloat alpha ) => new NSColor( red , green , blue );
    }

    /// <summary>The stand-in device has two screens side by side, the first holding the menu bar.</summary>
    public class NSScreen : NSObject
    {
        public CGRect Frame { get; }

        private NSScreen( CGRect frame )
        {
            Frame = frame;
        }

        public static NSScreen[] Screens { get; } =
        {
            new NSScreen( new CGRect( 0 , 0 , 1920 , 1080 ) ),
            new NSScreen( new CGRect( 1920 , 0 , 1280 , 1024 ) )
        };

        public static NSScreen MainScreen => Screens[ 0 ];
    }

    public class NSCursor : NSObject
    {
        public NSImage Image { get; }

        /// <summary>The point of the image that the cursor points with (origin top left).</summary>
        public CGPoint HotSpot { get; }

        public NSCursor( NSImage image , CGPoint hotSpot )
        {
            Image = image;
            HotSpot = hotSpot;
        }

        private const int Side = 16;

        private static bool IsArrow( int x , int y ) => x <= y && x + y < 20 || y >= 10 && y <= 14 && x >= 4 && x <= 6;

        private static readonly Lazy< NSCursor > Arrow = Make( IsArrow , 0 , 0 );
        private static readonly Lazy< NSCursor > Crosshair = Make( ( x , y ) => x == 7 || y == 7 , 7 , 7 );
        private static readonly Lazy< NSCursor > IBeam = Make( ( x , y ) => x == 7 || ( y <= 1 || y >= 14 ) && x >= 5 && x <= 9 , 7 , 7 );
        private static readonly Lazy< NSCursor > UpDown = Make( UpDownArrow , 7 , 7 );
        private static readonly Lazy< NSCursor > LeftRight = Make( ( x , y ) => UpDownArrow( y , x ) , 7 , 7 );
        private static readonly Lazy< NSCursor > Hand = Make( ( x , y ) => x >= 5 && x <= 7 && y <= 8 || x >= 3 && x <= 12 && y >= 7 && y <= 14 , 6 , 0 );
        private static readonly Lazy< NSCursor > DragCopy = Make( ( x , y ) => IsArrow( x , y ) || x == 12 && y >= 9 || y == 12 && x >= 9 , 0 , 0 );
        private static readonly Lazy< NSCursor > DragLink = Make( ( x , y ) => IsArrow( x , y ) || x >= 10 && y >= 10 && ( x == 10 || x == 15 || y == 10 || y == 15 ) , 0 , 0 );

        private static bool UpDownArrow( int x , int y ) => x == 7 && y >= 1 && y <= 14 || y <= 5 && Math.Abs( x - 7 ) <= y - 1 || y >= 10 && Math.Abs( x - 7 ) <= 14 - y;

        /// <summary>A 16x16 cursor: the shape in black, outlined in white, on transparent pixels.</summary>
        private static Lazy< NSCursor > Make( Func< int , int , bool > shape , int hotX , int hotY ) => new Lazy< NSCursor >( ( ) =>
        {
            bool Inside( int x , int y ) => x >= 0 && y >= 0 && x < Side && y < Side && shape( x , y );

            var pixels = new byte[ Side * Side * 4 ];
            for( int y = 0 ; y < Side ; y++ )
            {
                for( int x = 0 ; x < Side ; x++ )
                {
                    var i = ( y * Side + x ) * 4;
                    var outline = Inside( x - 1 , y ) || Inside( x + 1 , y ) || Inside( x , y - 1 ) || Inside( x , y + 1 );
                    var level = Inside( x , y ) ? (byte)0 : (byte)255;
                    if( Inside( x , y ) || outline )
                    {
                        pixels[ i ] = pixels[ i + 1 ] = pixels[ i + 2 ] = level;
                        pixels[ i + 3 ] = 255;
                    }
                }
            }

            var image = new CGImage( Side , Side , 8 , 32 , Side * 4 , CGColorSpace.CreateSrgb() , CGImageAlphaInfo.PremultipliedLast ,
                new CGDataProvider( pixels ) , null , false , CGColorRenderingIntent.Default );
            return new NSCursor( new NSImage( image , new CGSize( Side , Side ) ) , new CGPoint( hotX , hotY ) );
        } );

        [Export( "arrowCursor" )]
        public static NSCursor ArrowCursor => Arrow.Value;

        [Export( "crosshairCursor" )]
        public static NSCursor CrosshairCursor => Crosshair.Value;

        [Export( "IBeamCursor" )]
        public static NSCursor IBeamCursor => IBeam.Value;

        [Export( "resizeUpDownCursor" )]
        public static NSCursor ResizeUpDownCursor => UpDown.Value;

        [Export( "resizeLeftRightCursor" )]
        public static NSCursor ResizeLeftRightCursor => LeftRight.Value;

        [Export( "pointingHandCursor" )]
        public static NSCursor PointingHandCursor => Hand.Value;

        [Export( "dragCopyCursor" )]
        public static NSCursor DragCopyCursor => DragCopy.Value;

        [Export( "dragLinkCursor" )]
        public static NSCursor DragLinkCursor => DragLink.Value;

        /// <summary>The cursor the system shows: the stand-in device shows the arrow.</summary>
        [Export( "currentSystemCursor" )]
        public static NSCursor CurrentSystemCursor => Arrow.Value;
    }
}
