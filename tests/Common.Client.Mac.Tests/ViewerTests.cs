using AppKit;
using Common.Client.Abstractions;
using Common.Client.Mac;
using Common.Client.Messages;
using CoreGraphics;
using Foundation;
using Xunit;

namespace Common.Client.Mac.Tests;

public class ViewerTests
{
    /// <summary>Decodes each frame into a 4x3 image whose pixels hold the frame's first byte.</summary>
    private class Decoder : IScreenDecoder< NSImage >
    {
        private byte _last;
        public bool Decode( byte[] data , int length ) { _last = data[ 0 ]; return length > 0; }
        public NSImage GetImage( out int width , out int height ) { width = 4; height = 3; return Images.Make( 4 , 3 , ( x , y ) => new byte[] { _last , 0 , 0 , 255 } ); }
        public NSImage GetImage( int targetWidth , int targetHeight , out int width , out int height ) => GetImage( out width , out height );
        public void Dispose( ) { }
    }

    /// <summary>Keeps the images added to it.</summary>
    private class Writer : IVideoFileWriter< NSImage >
    {
        private long _number;
        public readonly System.Collections.Concurrent.ConcurrentDictionary< long , RecordedImage< NSImage > > Images = new();
        public VideoRecordingState RecordingState { get; set; }
        public long NextFrameNumber( ) => Interlocked.Increment( ref _number );
        public void AddImage( long frameNumber , RecordedImage< NSImage > image ) => Images[ frameNumber ] = image;
    }

    private static ScreenFrame Frame( long id , bool key = false , long keyId = 1 ) =>
        new ScreenFrame( 1 , id , key , key ? id : keyId , DateTime.Now , new[] { (byte)id } , false );

    /// <summary>A viewer whose display thread has stopped, so its queue keeps what was added.</summary>
    private static ScreenViewer StoppedViewer( )
    {
        var viewer = new ScreenViewer( new ScreenDecoder< NSImage >( new Decoder() ) , null ) { DoDisplayFrames = false };
        viewer.framesToDisplayCancellationTokenSource.Cancel();
        viewer.WaitForFramesToDisplayProcessing();
        return viewer;
    }

    private static long[] Queued( ScreenViewer viewer ) => viewer.FramesToDisplay.Select( f => f.FrameId ).ToArray();

    private static bool Add( ScreenViewer viewer , ScreenFrame frame , out long expected ) =>
        viewer.AddToFramesToDisplayIfNextInSequenceOtherwiseSetNextFrameToProcess( frame , out expected );

    [Fact]
    public void FramesInOrderAreQueuedAndDuplicatesRefused( )
    {
        var viewer = StoppedViewer();

        Assert.True( Add( viewer , Frame( 1 , key: true ) , out var expected ) );
        Assert.True( Add( viewer , Frame( 2 ) , out _ ) );
        Assert.True( Add( viewer , Frame( 3 ) , out _ ) );
        Assert.False( Add( viewer , Frame( 2 ) , out var duplicate ) );

        Assert.Equal( -1 , expected );
        Assert.Equal( -1 , duplicate );
        Assert.Equal( new long[] { 1 , 2 , 3 } , Queued( viewer ) );
        Assert.Equal( 3 , viewer.LastFrameAdded.FrameId );
    }

    [Fact]
    public void OutOfOrderFramesWaitForTheMissingOne( )
    {
        var viewer = StoppedViewer();
        Add( viewer , Frame( 1 , key: true ) , out _ );

        Assert.False( Add( viewer , Frame( 4 ) , out var expected ) );
        Assert.False( Add( viewer , Frame( 3 ) , out _ ) );
        Assert.Equal( 2 , expected );
        Assert.Equal( new long[] { 1 } , Queued( viewer ) );

        Assert.True( Add( viewer , Frame( 2 ) , out _ ) );
        Assert.Equal( new long[] { 1 , 2 , 3 , 4 } , Queued( viewer ) );
        Assert.Empty( viewer.OutOfOrderFrames );
    }

    [Fact]
    public void KeyFrameDropsHeldFramesOfOlderKeyFrames( )
    {
        var viewer = StoppedViewer();
        Add( viewer , Frame( 1 , key: true ) , out _ );
        Add( viewer , Frame( 3 , keyId: 1 ) , out _ );
        Add( viewer , Frame( 11 , keyId: 10 ) , out _ );

        Assert.True( Add( viewer , Frame( 10 , key: true ) , out _ ) );

        Assert.Equal( new long[] { 1 , 10 , 11 } , Queued( viewer ) );
        Assert.Empty( viewer.OutOfOrderFrames );
    }

    [Fact]
    public void HeldFramesStayWithinTheirMaximum( )
    {
        var viewer = StoppedViewer();
        Add( viewer , Frame( 1 , key: true ) , out _ );

        for( long id = 3 ; id <= 60 ; id++ )
            Add( viewer , Frame( id ) , out _ );

        Assert.Equal( 50 , viewer.OutOfOrderFrames.Count );
        Assert.Equal( 11 , viewer.OutOfOrderFrames.Keys.Min() );
    }

    [Fact]
    public void ResetFramesAcceptsTheSequenceAgain( )
    {
        var viewer = StoppedViewer();
        Add( viewer , Frame( 1 , key: true ) , out _ );
        Add( viewer , Frame( 2 ) , out _ );

        viewer.ResetFrames();

        Assert.Equal( 0 , viewer.LastFrameAdded.KeyFrameId );
        Assert.True( Add( viewer , Frame( 1 , key: true ) , out _ ) );
        Assert.Equal( 3 , viewer.FramesToDisplay.Count );
    }

    [Theory]
    [InlineData( VideoRecordingState.NotRecording , 0 , false )]
    [InlineData( VideoRecordingState.Paused , 0 , true )]
    [InlineData( VideoRecordingState.GoingToRecord , 2 , true )]
    [InlineData( VideoRecordingState.Recording , 2 , false )]
    public void DisplayThreadDecodesFramesAndHandsThemToTheRecorder( VideoRecordingState state , int recorded , bool isRecording )
    {
        var writer = new Writer { RecordingState = state };
        var recorder = new ScreenSessionRecorder< NSImage >( writer ) { MousePercentageX = 0.5f };
        var viewer = new ScreenViewer( new ScreenDecoder< NSImage >( new Decoder() ) , recorder );
        NSNotificationCenter.DefaultCenter.PostNotificationName( DefaultSettings.IsRecordingEvent , NSNumber.FromBoolean( isRecording ) );

        Add( viewer , Frame( 1 , key: true ) , out _ );
        Add( viewer , Frame( 2 ) , out _ );
        SpinWait.SpinUntil( ( ) => viewer.NbFrames == 2 && writer.Images.Count == recorded , 5000 );
        Thread.Sleep( 100 );
        viewer.DoDisplayFrames = false;
        viewer.framesToDisplayCancellationTokenSource.Cancel();
        NSNotificationCenter.DefaultCenter.PostNotificationName( DefaultSettings.IsRecordingEvent , NSNumber.FromBoolean( true ) );

        Assert.Equal( 2 , viewer.NbFrames );
        Assert.Equal( 4 , viewer.SharerWidth );
        Assert.Equal( 3 , viewer.SharerHeight );
        Assert.Equal( new byte[] { 2 , 0 , 0 , 255 } , Images.Pixel( viewer.CurrentOriginalImage.CGImage , 0 , 0 ) );
        Assert.Same( isRecording ? viewer.CurrentOriginalImage : null , recorder.CurrentViewImage );
        Assert.Equal( recorded , writer.Images.Count );
        Assert.All( writer.Images.Values , image => Assert.True( image is NSImageRecord { Width: 4 , Height: 3 , MousePercentageX: 0.5f } ) );
    }
}
