using System.Diagnostics;
using System.Reflection;
using AppKit;
using Common.Client.Mac;
using Xunit;

namespace Common.Client.Mac.Tests;

using File = System.IO.File;

/// <summary>Makes recordings with MacVideoFileWriter and reads video files with Debian's ffprobe.</summary>
internal static class Recordings
{
    public const int Width = 48, Height = 32;

    /// <summary>Codec, size and frame count of the file's video stream.</summary>
    public static (string Codec, int Width, int Height, int Frames) Probe( string path )
    {
        var info = new ProcessStartInfo( "ffprobe" , "-v error -count_frames -select_streams v:0 -show_entries stream=codec_name,width,height,nb_read_frames -of csv=p=0 \"" + path + "\"" )
            { RedirectStandardOutput = true };
        using var process = Process.Start( info );
        var fields = process.StandardOutput.ReadToEnd().Trim().Split( ',' );
        process.WaitForExit();
        return ( fields[ 0 ] , int.Parse( fields[ 1 ] ) , int.Parse( fields[ 2 ] ) , int.Parse( fields[ 3 ] ) );
    }

    public static NSImageRecord Image( int n , DateTime start ) => new NSImageRecord
    {
        Image = Images.Make( Width , Height , ( x , y ) => new[] { (byte)( x * 5 ) , (byte)( y * 7 ) , (byte)( n * 20 ) , (byte)255 } ),
        Width = Width,
        Height = Height,
        Timestamp = start.AddMilliseconds( n * 100 ),
        MousePercentageX = 0.5f,
        MousePercentageY = 0.5f
    };

    private static readonly FieldInfo NextFrameToWrite = typeof( MacVideoFileWriter ).GetField( "nextFrameToWrite" , BindingFlags.NonPublic | BindingFlags.Instance );

    /// <summary>
    /// Adds the images as the viewer does (numbered NextFrameNumber() - 1), each once the writer has finished with
    /// the one before (its next frame to write has moved past it) or cannot take it (not recording); returns how
    /// many it took.
    /// </summary>
    public static int Add( MacVideoFileWriter writer , IEnumerable< NSImageRecord > images )
    {
        var taken = 0;
        foreach( var image in images )
        {
            var number = writer.NextFrameNumber() - 1;
            writer.AddImage( number , image );
            var wait = Stopwatch.StartNew();
            while( (long)NextFrameToWrite.GetValue( writer ) <= number && wait.Elapsed < TimeSpan.FromSeconds( 30 )
                && writer.RecordingState is VideoRecordingState.GoingToRecord or VideoRecordingState.Recording )
                Thread.Sleep( 10 );
            taken += writer.ImagesToRecord.ContainsKey( number ) ? 0 : 1;
        }
        return taken;
    }

    /// <summary>Records count images into the folder; returns the file and the frames it holds.</summary>
    public static (string Path, int Frames) Record( string folder , int count )
    {
        using var writer = new MacVideoFileWriter( folder );
        var start = DateTime.Now;
        writer.SetRecordingState( VideoRecordingState.GoingToRecord );
        var taken = Add( writer , Enumerable.Range( 0 , count ).Select( n => Image( n , start ) ) );
        Assert.True( writer.SetRecordingState( VideoRecordingState.NotRecording ) );
        // the first image taken opens the file and the encoder; the others are encoded
        return ( writer.FinalDestinationFilePath , taken - 1 );
    }
}

/// <summary>MacVideoFileWriter, and MacVideoFileManager with ffmpeg at /Applications/ffmpeg.</summary>
public class RecordingFilesTests : IDisposable
{
    private readonly string _folder = Path.Combine( Path.GetTempPath() , "recordings-" + Guid.NewGuid().ToString( "N" ) );
    private readonly MacVideoFileManager _manager = new MacVideoFileManager();

    public void Dispose( )
    {
        if( Directory.Exists( _folder ) )
            Directory.Delete( _folder , true );
    }

    /// <summary>A folder holding recordings of the given lengths and the concat.txt that lists them.</summary>
    private (string Folder, string[] Files, int Frames) RecordingFolder( string name , params int[] counts )
    {
        var folder = Path.Combine( _folder , name );
        var recordings = counts.Select( count => Recordings.Record( folder , count ) ).ToArray();
        File.WriteAllLines( Path.Combine( folder , "concat.txt" ) ,
            recordings.Select( r => "file '" + Path.GetFileName( r.Path ) + "'" ).Prepend( "ffconcat version 1.0" ) );
        return ( folder , recordings.Select( r => r.Path ).ToArray() , recordings.Sum( r => r.Frames ) );
    }

    [Fact]
    public void WriterRecordsAddedImagesIntoAWebMFileInTheDestination( )
    {
        var writer = new MacVideoFileWriter( _folder );
        var start = DateTime.Now;

        Assert.True( writer.SetRecordingState( VideoRecordingState.GoingToRecord ) );
        var taken = Recordings.Add( writer , Enumerable.Range( 0 , 6 ).Select( n => Recordings.Image( n , start ) ) );
        Assert.Equal( VideoRecordingState.Recording , writer.RecordingState );
        Assert.True( writer.CanRecord );

        Assert.True( writer.SetRecordingState( VideoRecordingState.Paused ) );
        Assert.Equal( VideoRecordingState.Paused , writer.RecordingState );

        Assert.True( writer.SetRecordingState( VideoRecordingState.GoingToRecord ) );
        taken += Recordings.Add( writer , Enumerable.Range( 6 , 4 ).Select( n => Recordings.Image( n , start.AddSeconds( 1 ) ) ) );

        Assert.True( writer.SetRecordingState( VideoRecordingState.NotRecording ) );
        var file = writer.FinalDestinationFilePath;
        Assert.Equal( _folder , Path.GetDirectoryName( file ) );
        Assert.Equal( new byte[] { 0x1A , 0x45 , 0xDF , 0xA3 } , File.ReadAllBytes( file )[ ..4 ] );
        Assert.Empty( Directory.GetFiles( Path.Combine( Path.GetTempPath() , "temp" ) , Path.GetFileNameWithoutExtension( file ) + ".*" ) );
        Assert.InRange( taken , 6 , 10 );
        Assert.Equal( ( "vp8" , Recordings.Width , Recordings.Height , taken - 1 ) , Recordings.Probe( file ) );

        // not recording: images are not taken and no new file is opened
        Assert.Equal( 0 , Recordings.Add( writer , new[] { Recordings.Image( 11 , start ) , Recordings.Image( 12 , start ) } ) );
        Assert.False( writer.CanRecord );
        Assert.False( writer.SetRecordingState( VideoRecordingState.NotRecording ) );

        var thread = (Thread)typeof( MacVideoFileWriter ).GetField( "writerThread" , BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( writer );
        Assert.True( thread.IsAlive );
        writer.Dispose();
        Assert.False( thread.IsAlive );
    }

    [Fact]
    public void RecordingFilePathsAreNumberedWhenTaken( )
    {
        // the desktop folder that a Mac has ($HOME/Desktop here)
        Directory.CreateDirectory( Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.UserProfile ) , "Desktop" ) );
        var desktop = Environment.GetFolderPath( Environment.SpecialFolder.DesktopDirectory );
        var name = "recording-" + Guid.NewGuid().ToString( "N" );
        var role = default( Common.Models.ConnectionInfo.ConnectionRole );
        try
        {
            Assert.Equal( Path.Combine( desktop , name + ".webm" ) , _manager.GetRecordingFilePath( role , name + ".webm" ) );
            File.WriteAllText( Path.Combine( desktop , name + ".webm" ) , "" );
            Assert.Equal( Path.Combine( desktop , name + " (1).webm" ) , _manager.GetRecordingFilePath( role , name + ".webm" ) );
            File.WriteAllText( Path.Combine( desktop , name + " (1).webm" ) , "" );
            Assert.Equal( Path.Combine( desktop , name + " (2).webm" ) , _manager.GetRecordingFilePath( role , name + ".webm" ) );
            File.WriteAllText( Path.Combine( desktop , name + ".mkv" ) , "" );
            Assert.Equal( Path.Combine( desktop , name + " (1).mkv" ) , _manager.GetRecordingFilePath( role , name + ".mkv" ) );
            Assert.Equal( Path.Combine( desktop , name + ".mkv" ) , _manager.GetRecordingFilePath( role , name + ".mkv" , overwrite: true ) );
        }
        finally
        {
            foreach( var file in Directory.Exists( desktop ) ? Directory.GetFiles( desktop , name + "*" ) : Array.Empty< string >() )
                File.Delete( file );
        }
    }

    [Fact]
    public void RecordingsAreCombinedAndTranscodedWithFfmpeg( )
    {
        var first = RecordingFolder( "first" , 5 );
        var second = RecordingFolder( "second" , 4 , 5 );

        Assert.True( _manager.CombineFiles( new List< string > { first.Folder , second.Folder } , out var combined ) );
        Assert.Equal( first.Frames + second.Frames , Recordings.Probe( combined ).Frames );
        File.Delete( combined );

        Assert.True( _manager.CombineFiles( new List< string > { first.Files[ 0 ] , second.Files[ 0 ] } , out var files ) );
        Assert.Equal( first.Frames + Recordings.Probe( second.Files[ 0 ] ).Frames , Recordings.Probe( files ).Frames );
        File.Delete( files );

        Assert.True( _manager.CombineFolder( second.Folder , out var joined ) );
        Assert.Equal( Path.Combine( Path.GetTempPath() , "second.mkv" ) , joined );
        Assert.Equal( second.Frames , Recordings.Probe( joined ).Frames );
        File.Delete( joined );

        var destination = Directory.CreateDirectory( Path.Combine( _folder , "copies" ) ).FullName;
        Assert.True( _manager.TranscodeFile( first.Files[ 0 ] , destination ) );
        var copy = Path.Combine( destination , Path.GetFileName( first.Files[ 0 ] ) );
        Assert.Equal( ( Recordings.Width , Recordings.Height , first.Frames ) , ( Recordings.Probe( copy ).Width , Recordings.Probe( copy ).Height , Recordings.Probe( copy ).Frames ) );
    }

    [Theory]
    [InlineData( "combine files: empty list" )]
    [InlineData( "combine files: missing" )]
    [InlineData( "combine folder: missing" )]
    [InlineData( "transcode: missing" )]
    [InlineData( "transcode: not .mkv" )]
    [InlineData( "transcode: missing destination" )]
    public void BadInputsAreRefused( string call )
    {
        Directory.CreateDirectory( _folder );
        var missing = Path.Combine( _folder , "missing" );
        var text = Path.Combine( _folder , "notes.txt" );
        var video = Path.Combine( _folder , "video.mkv" );
        File.WriteAllText( text , "" );
        File.WriteAllText( video , "" );

        var refused = call switch
        {
            "combine files: empty list" => !_manager.CombineFiles( new List< string >() , out _ ),
            "combine files: missing" => !_manager.CombineFiles( new List< string > { _folder , missing } , out _ ),
            "combine folder: missing" => !_manager.CombineFolder( missing , out _ ),
            "transcode: missing" => !_manager.TranscodeFile( missing + ".mkv" , _folder ),
            "transcode: not .mkv" => !_manager.TranscodeFile( text , _folder ),
            _ => !_manager.TranscodeFile( video , missing ),
        };
        Assert.True( refused );
    }
}
