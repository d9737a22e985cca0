using AppKit;
using Common.Client.Mac;
using CoreGraphics;
using Xunit;

namespace Common.Client.Mac.Tests;

using File = System.IO.File;

/// <summary>VP8 encoding and decoding through the libvpxcpp replacement (stubs/libvpxcpp).</summary>
public class VideoTests
{
    private const int Width = 64, Height = 48;

    /// <summary>B, G, R, A pixels of frame n (a gradient that moves), rows stride bytes apart.</summary>
    private static byte[] Bgra( int n , int stride )
    {
        var bytes = new byte[ stride * Height ];
        for( int y = 0 ; y < Height ; y++ )
            for( int x = 0 ; x < Width ; x++ )
            {
                var i = y * stride + x * 4;
                bytes[ i ] = (byte)( x * 3 + n * 8 );
                bytes[ i + 1 ] = (byte)( y * 5 );
                bytes[ i + 2 ] = (byte)( 220 - x * 2 );
                bytes[ i + 3 ] = 255;
            }
        return bytes;
    }

    /// <summary>A Mac screen-style image (B, G, R, A in memory) whose rows are padded past the row.</summary>
    private static CGImage BgraImage( int n , int stride ) =>
        new CGImage( Width , Height , 8 , 32 , stride , CGColorSpace.CreateSrgb() , CGBitmapFlags.ByteOrder32Little | CGBitmapFlags.PremultipliedFirst ,
            new CGDataProvider( Bgra( n , stride ) ) , null , false , CGColorRenderingIntent.Default );

    /// <summary>Mean difference per colour between a decoded R, G, B, X image and frame n.</summary>
    private static double Difference( NSImage decoded , int n )
    {
        using var data = decoded.CGImage.DataProvider.CopyData();
        var pixels = new byte[ (int)data.Length ];
        System.Runtime.InteropServices.Marshal.Copy( data.Bytes , pixels , 0 , pixels.Length );
        var source = Bgra( n , Width * 4 );
        double sum = 0;
        for( int i = 0 ; i < Width * Height * 4 ; i += 4 )
            sum += Math.Abs( pixels[ i ] - source[ i + 2 ] ) + Math.Abs( pixels[ i + 1 ] - source[ i + 1 ] ) + Math.Abs( pixels[ i + 2 ] - source[ i ] );
        return sum / ( Width * Height * 3 );
    }

    [Fact]
    public void EncodedFramesDecodeIntoImagesCloseToTheSource( )
    {
        var packets = new List< (byte[] Data, bool Key, long Timestamp) >();
        using( var encoder = new MacVideoEncoder( Width , Height , 10 , 800_000 , ( data , length , key , timestamp , last ) => packets.Add( ( data[ ..length ] , key , timestamp ) ) ) )
        {
            Assert.Equal( 1 , encoder.Encode( BgraImage( 0 , Width * 4 + 32 ) , 0 , false , false ) );
            Assert.Equal( 1 , encoder.Encode( Bgra( 1 , Width * 4 ) , Width , Height , 100 , false , false , Width * 4 ) );
            Assert.Equal( 1 , encoder.Encode( Bgra( 2 , Width * 4 + 12 ) , Width , Height , 200 , false , false , Width * 4 + 12 ) );
            Assert.Equal( 1 , encoder.Encode( BgraImage( 3 , Width * 4 ) , 300 , true , true ) );
        }

        Assert.Equal( new[] { true , false , false , true } , packets.Select( p => p.Key ) );
        Assert.Equal( new long[] { 0 , 100 , 200 , 300 } , packets.Select( p => p.Timestamp ) );

        using var decoder = new MacVideoDecoder();
        for( int n = 0 ; n < packets.Count ; n++ )
        {
            Assert.True( decoder.Decode( packets[ n ].Data , packets[ n ].Data.Length ) );
            var image = decoder.GetFrame( out var width , out var height );
            Assert.Equal( ( Width , Height ) , ( width , height ) );
            Assert.Equal( ( Width , Height ) , ( (int)image.CGImage.Width , (int)image.CGImage.Height ) );
            Assert.InRange( Difference( image , n ) , 0 , 6 );
            Assert.Null( decoder.GetFrame( out _ , out _ ) );
        }
    }

    [Fact]
    public void DecoderRefusesDataThatIsNotVp8( )
    {
        using var decoder = new MacVideoDecoder();
        Assert.False( decoder.Decode( new byte[] { 1 , 2 , 3 , 4 , 5 , 6 , 7 , 8 , 9 , 10 } , 10 ) );
        Assert.Null( decoder.GetFrame( out var width , out var height ) );
        Assert.Equal( ( 0 , 0 ) , ( width , height ) );
    }

    [Fact]
    public void FrameEncoderSendsEachFrameToTheRecorder( )
    {
        var path = Path.Combine( Path.GetTempPath() , Guid.NewGuid() + ".webm" );
        var recorder = NativeVideoCodec.CreateRecorder( path , Width , Height , 10 );
        Assert.NotEqual( IntPtr.Zero , recorder );
        using( var encoder = new MacFrameEncoder( recorder , Width , Height , 10 , 800_000 ) )
        {
            Assert.Equal( 1 , encoder.Encode( BgraImage( 0 , Width * 4 + 16 ) , 0 , false , false ) );
            Assert.Equal( 1 , encoder.Encode( Bgra( 1 , Width * 4 + 16 ) , Width , Height , 100_000_000 , false , false , Width * 4 + 16 ) );
            Assert.Equal( 1 , encoder.Encode( Bgra( 2 , Width * 4 ) , Width , Height , 200_000_000 , false , true , Width * 4 ) );
        }
        NativeVideoCodec.DestroyRecorder( recorder );

        Assert.Equal( ( "vp8" , Width , Height , 3 ) , Recordings.Probe( path ) );
        File.Delete( path );
    }

    [Fact]
    public void ImageBytesAreReadAndRedAndBlueSwapped( )
    {
        var image = Images.Make( 2 , 1 , ( x , y ) => x == 0 ? new byte[] { 10 , 20 , 30 , 255 } : new byte[] { 40 , 50 , 60 , 128 } );

        Assert.True( MacVideoEncoder.TryGetImageBytes( image , out var data , out var width , out var height ) );
        Assert.Equal( ( 2 , 1 ) , ( width , height ) );
        Assert.Equal( new byte[] { 10 , 20 , 30 , 255 , 40 , 50 , 60 , 128 } , data );

        MacVideoEncoder.SwapRedAndBlue( data , width , height );
        Assert.Equal( new byte[] { 30 , 20 , 10 , 255 , 60 , 50 , 40 , 128 } , data );

        // the instance form reuses its buffer for images of the same size
        var encoder = new MacVideoEncoder();
        Assert.True( encoder.TryGetImageBytes( image.CGImage , out var first , out _ , out _ ) );
        Assert.True( encoder.TryGetImageBytes( image.CGImage , out var second , out _ , out _ ) );
        Assert.Same( first , second );

        // an image without pixels
        Assert.False( MacVideoEncoder.TryGetImageBytes( new NSImage( new CGSize( 2 , 2 ) ) , out var none , out _ , out _ ) );
        Assert.Empty( none );
    }
}
