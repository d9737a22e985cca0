using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using AppKit;
using Common.Client;
using Common.Client.Mac;
using CoreGraphics;
using Foundation;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;

namespace Common.Client.Mac.Tests;

/// <summary>Builds and reads RGBA images of the macOS stand-in.</summary>
internal static class Images
{
    public static NSImage Make( int width , int height , Func< int , int , byte[] > pixel )
    {
        var bytes = new byte[ width * height * 4 ];
        for( int row = 0 ; row < height ; row++ )
            for( int col = 0 ; col < width ; col++ )
                pixel( col , row ).CopyTo( bytes , ( row * width + col ) * 4 );
        var image = new CGImage( width , height , 8 , 32 , width * 4 , CGColorSpace.CreateSrgb() , CGImageAlphaInfo.PremultipliedLast ,
            new CGDataProvider( bytes ) , null , false , CGColorRenderingIntent.Default );
        return new NSImage( image , new CGSize( width , height ) );
    }

    /// <summary>RGBA of the pixel (rows from the top) of an RGBA image.</summary>
    public static byte[] Pixel( CGImage image , int col , int row )
    {
        using var data = image.DataProvider.CopyData();
        var bytes = new byte[ 4 ];
        Marshal.Copy( data.Bytes + (int)( row * image.BytesPerRow ) + col * 4 , bytes , 0 , 4 );
        return bytes;
    }

    public static readonly byte[] Red = { 255 , 0 , 0 , 255 }, White = { 255 , 255 , 255 , 255 }, Clear = { 0 , 0 , 0 , 0 };
}

public class HelpersTests
{
    private class Sink : ILogEventSink
    {
        public readonly List< LogEvent > Events = new();
        public void Emit( LogEvent logEvent ) { lock( Events ) Events.Add( logEvent ); }
    }

    private static string IoregFolder( )
    {
        var dir = new DirectoryInfo( AppContext.BaseDirectory );
        while( !Directory.Exists( Path.Combine( dir.FullName , "stubs" , "ioreg" ) ) )
            dir = dir.Parent;
        return Path.Combine( dir.FullName , "stubs" , "ioreg" );
    }

    /// <summary>Runs the action with PATH holding only the ioreg stand-in's folder, or an empty one.</summary>
    private static T WithPath< T >( bool ioreg , Func< T > action )
    {
        var saved = Environment.GetEnvironmentVariable( "PATH" );
        var empty = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable( "PATH" , ( ioreg ? IoregFolder() : empty ) + ":/usr/bin:/bin" );
        try { return action(); }
        finally { Environment.SetEnvironmentVariable( "PATH" , saved ); Directory.Delete( empty ); }
    }

    private static string MachineUuid( )
    {
        var id = System.IO.File.ReadAllText( "/etc/machine-id" ).Trim().ToUpperInvariant();
        return $"{id[ ..8 ]}-{id[ 8..12 ]}-{id[ 12..16 ]}-{id[ 16..20 ]}-{id[ 20..32 ]}";
    }

    [Theory]
    [InlineData( "CrosshairCursor" , CursorType.Cross )]
    [InlineData( "DragCopyCursor" , CursorType.Copy )]
    public void SystemCursorMapsToItsType( string cursor , CursorType expected )
    {
        CursorHelper.LoadCursors();
        var nsCursor = (NSCursor)typeof( NSCursor ).GetProperty( cursor ).GetValue( null );

        Assert.True( CursorHelper.IsLoaded );
        Assert.Same( NSCursor.ArrowCursor.Image , CursorHelper.WhiteCursor.Image );
        Assert.Equal( expected , CursorHelper.GetSystemCursor( nsCursor ) );
    }

    [Fact]
    public void UnknownAndCurrentCursorsAndHandles( )
    {
        CursorHelper.LoadCursors();
        var unknown = new NSCursor( Images.Make( 8 , 8 , ( x , y ) => Images.Red ) , new CGPoint( 0 , 0 ) );

        Assert.Equal( CursorType.Arrow , CursorHelper.GetSystemCursor( unknown ) );
        Assert.Equal( CursorType.Arrow , CursorHelper.GetCurrentSystemCursor() );
        Assert.Equal( NSCursor.CrosshairCursor.Handle , CursorHelper.GetCursorHandle( CursorType.Cross ) );
        Assert.Equal( NSCursor.PointingHandCursor.Handle , CursorHelper.GetCursorHandle( CursorType.Hand ) );
        Assert.Equal( NSCursor.ArrowCursor.Handle , CursorHelper.GetCursorHandle( CursorType.Help ) );
    }

    [Fact]
    public void OverlayCursorPlacesTheCursorAtItsHotSpot( )
    {
        var screen = Images.Make( 100 , 80 , ( x , y ) => Images.White );
        var cursor = new ClientCursor( new NSCursor( Images.Make( 4 , 4 , ( x , y ) => Images.Red ) , new CGPoint( 1 , 1 ) ) );

        var result = CursorHelper.OverlayCursor( screen , cursor , 0.5f , 0.25f );

        // x: 0.5 * 100 - 1 = 49; bottom: 0.25 * 80 - (4 - 1) = 17, i.e. rows 59 to 62 from the top
        Assert.Equal( 100 , (int)result.CGImage.Width );
        Assert.Equal( 80 , (int)result.CGImage.Height );
        Assert.Equal( Images.Red , Images.Pixel( result.CGImage , 49 , 59 ) );
        Assert.Equal( Images.Red , Images.Pixel( result.CGImage , 52 , 62 ) );
        Assert.Equal( Images.White , Images.Pixel( result.CGImage , 48 , 59 ) );
        Assert.Equal( Images.White , Images.Pixel( result.CGImage , 53 , 62 ) );
        Assert.Equal( Images.White , Images.Pixel( result.CGImage , 49 , 58 ) );
        Assert.Equal( Images.White , Images.Pixel( result.CGImage , 49 , 63 ) );
        Assert.Null( CursorHelper.OverlayCursor( new NSImage( new CGSize( 10 , 10 ) ) , cursor , 0.5f , 0.5f ) );
    }

    [Fact]
    public void EnvironmentServiceReadsTheMachine( )
    {
        var service = new EnvironmentService();

        Assert.Equal( Environment.MachineName , service.GetComputerName() );
        Assert.Equal( Environment.UserName , service.GetUserName() );
        Assert.Equal( 1920 , service.GetScreenWidth() );
        Assert.Equal( 1080 , service.GetScreenHeight() );
        Assert.Equal( 2 , service.GetScreensCount() );
        Assert.Equal( MachineUuid() , WithPath( true , service.GetProductUuid ) );
    }

    [Fact]
    public void ProductUuidIsEmptyAndLoggedWithoutIoreg( )
    {
        var sink = new Sink();
        Log.Logger = new LoggerConfiguration().WriteTo.Sink( sink ).CreateLogger();
        try
        {
            Assert.Equal( string.Empty , WithPath( false , new EnvironmentService().GetProductUuid ) );
            Assert.Contains( sink.Events , e => e.Level == LogEventLevel.Error && e.MessageTemplate.Text == CommonClientResources.LProductUuidCouldNotBeRetrieved );
        }
        finally
        {
            Log.Logger = Logger.None;
        }
    }

    [Fact]
    public void UniqueHashIsTheMachinesSha256( )
    {
        var helper = new HashHelper();
        var (withUser, withoutUser, again) = WithPath( true , ( ) => (helper.GetUniqueHash( true ), helper.GetUniqueHash( false ), helper.GetUniqueHash( false )) );

        var expected = Convert.ToHexStringLower( SHA256.HashData( Encoding.UTF8.GetBytes( $"{Environment.MachineName}::{MachineUuid()}" ) ) );
        Assert.Matches( new Regex( "^[0-9a-f]{64}$" ) , withUser );
        Assert.Equal( expected , withoutUser );
        Assert.Equal( withoutUser , again );
        Assert.NotEqual( withoutUser , withUser );
    }

    [Theory]
    [InlineData( false )]
    [InlineData( true )]
    public void ColoredMaskKeepsSizeAndShape( bool guiColor )
    {
        // left half opaque, right half transparent
        var image = Images.Make( 6 , 4 , ( x , y ) => x < 3 ? Images.White : Images.Clear );

        var masked = guiColor
            ? image.ApplyColoredMask( new GuiColor { R = 1 , G = 0 , B = 0 , A = 1 } )
            : image.ApplyColoredMask( NSColor.FromCalibratedRgba( 1 , 0 , 0 , 1 ) );

        Assert.Equal( 6 , (int)masked.Size.Width );
        Assert.Equal( 4 , (int)masked.Size.Height );
        Assert.Equal( 6 , (int)masked.CGImage.Width );
        Assert.Equal( Images.Red , Images.Pixel( masked.CGImage , 0 , 0 ) );
        Assert.Equal( Images.Red , Images.Pixel( masked.CGImage , 2 , 3 ) );
        Assert.Equal( Images.Clear , Images.Pixel( masked.CGImage , 3 , 0 ) );
        Assert.Equal( Images.Clear , Images.Pixel( masked.CGImage , 5 , 3 ) );
    }

    [Theory]
    [InlineData( 200 , 100 , 100 , 100 , 100 , 50 )]
    [InlineData( 100 , 200 , 100 , 100 , 50 , 100 )]
    [InlineData( 400 , 100 , 100 , 20 , 80 , 20 )]
    [InlineData( 100 , 400 , 50 , 300 , 50 , 200 )]
    [InlineData( 100 , 400 , 300 , 40 , 10 , 40 )]
    public void ResizeImageFitsWithinBoundsKeepingRatio( int width , int height , int maxWidth , int maxHeight , int expectedWidth , int expectedHeight )
    {
        var image = Images.Make( width , height , ( x , y ) => Images.Red );

        GuiNSImageExt.ResizeImage( ref image , maxWidth , maxHeight );

        Assert.Equal( expectedWidth , (int)image.Size.Width );
        Assert.Equal( expectedHeight , (int)image.Size.Height );
        Assert.Equal( expectedWidth , (int)image.CGImage.Width );
        Assert.Equal( Images.Red , Images.Pixel( image.CGImage , expectedWidth - 1 , expectedHeight - 1 ) );
    }

    [Fact]
    public void DictionaryKeepsPairs( )
    {
        var dictionary = new Dictionary< string , string > { [ "user" ] = "alice" , [ "mode" ] = "view" }.ToNSDictionary();

        Assert.Equal( 2 , (int)dictionary.Count );
        Assert.Equal( "alice" , dictionary[ new NSString( "user" ) ].ToString() );
        Assert.Equal( "view" , dictionary[ new NSString( "mode" ) ].ToString() );
    }
}
