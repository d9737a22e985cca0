using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using AppKit;
using CoreGraphics;
using CoreImage;
using Foundation;
using log4net;
using ObjCRuntime;
using Serilog;

namespace Common.Client.Mac
{
	/// <summary>
	/// Screen Viewer
	/// </summary>
	public class ScreenViewer : ObservableModelBase<NSImage>
	{
		#region Private Fields
		private static readonly ILog Logger = LogManager.GetLogger( ClientMacResources.LError );

		private readonly NSNotificationCenter _notifyCenter = NSNotificationCenter.DefaultCenter;

		/// <summary>
		/// Static, so one recording notification affects every viewer.
		/// </summary>
		private static bool _isRecording = true;

		private bool _isProcessingFramesToDisplay;

		private long _nbFrames;

		private long _lastNbFrames;

		private long _nbFrameDrops;
		#endregion

		#region Public Properties

		/// <summary>
		/// Ordered frames to display.
		/// </summary>
		public BlockingCollection<Frame> FramesToDisplay { get; private set; } = new BlockingCollection<Frame>( new ConcurrentQueue<Frame>() );

		public CancellationTokenSource framesToDisplayCancellationTokenSource => _framesToDisplayCancellationTokenSource;

		readonly CancellationTokenSource _framesToDisplayCancellationTokenSource = new CancellationTokenSource();

		/// <summary>
		/// Out of Order frames to order and pass on to FramesToDisplay
		/// </summary>
		public ConcurrentDictionary<long, Frame> OutOfOrderFrames { get; private set; } = new ConcurrentDictionary<long, Frame>();

		// Desynchro analysis
		private static long _currentFrameId = 0;
		private static long _currentKeyFrameId = 0;
		/// <summary>
		/// Each id is swapped atomically on its own, not as a pair.
		/// </summary>
		public static void SetFrameId( long keyFrameId, long frameId )
		{
			Interlocked.Exchange( ref _currentKeyFrameId, keyFrameId );
			Interlocked.Exchange( ref _currentFrameId, frameId );
		}

		// display
		private readonly object _lock = new object();

		public NSImage CurrentOriginalImage { get; private set; }

		public int SharerWidth { get; private set; }

		public int SharerHeight { get; private set; }

		public bool DoDisplayFrames { get; set; } = true;

		readonly Thread _displayFramesThread = null;

		private DateTime _mostRecentFrameTime = DateTime.MinValue;

		/// <summary>
		/// Time used to display instantaneous FPS count
		/// </summary>
		public long NbFrames
		{
			get { return Interlocked.Read( ref _nbFrames ); }
			set { Interlocked.Exchange( ref _nbFrames, value ); }
		}

		public long LastNbFrames
		{
			get { return Interlocked.Read( ref _lastNbFrames ); }
			set { Interlocked.Exchange( ref _lastNbFrames, value ); }
		}

		public long NbFrameDrops
		{
			get { return Interlocked.Read( ref _nbFrameDrops ); }
			set { Interlocked.Exchange( ref _nbFrameDrops, value ); }
		}

		/// <summary>
		/// Upper bound on parked frames; at this count the lowest id is evicted.
		/// </summary>
		const int MaxAllowedOutOfOrderFrame = 50;

		/// <summary>
		/// Last added frame.
		/// </summary>
		public Frame LastFrameAdded { get; private set; }

		public ScreenDecoder<NSImage> ScreenDecoder { get; private set; }

		public ScreenSessionRecorder<NSImage> SessionRecorder { get; private set; }

		#endregion

		public ScreenViewer( ScreenDecoder<NSImage> screenDecoder, ScreenSessionRecorder<NSImage> screenSessionRecorder )
		{
			ScreenDecoder = screenDecoder;
			SessionRecorder = screenSessionRecorder;

			_notifyCenter.AddObserver( new NSString( DefaultSettings.IsRecordingEvent ), DidIsRecording );

			// The decode thread starts in the constructor and loops while DoDisplayFrames is true.
			_displayFramesThread = new Thread( ProcessFramesToDisplay ) { IsBackground = true, Name = DefaultSettings.FrameDecoderThreadName };
			_displayFramesThread.Start();
		}

		#region Public Methods

		private void DidIsRecording( NSNotification notification )
		{
			if( notification.Object != null )
			{
				// Notifications whose object is not an NSNumber leave the flag unchanged.
				var number = notification.Object as NSNumber;
				if( number != null )
				{
					_isRecording = number.BoolValue;
				}
			}
		}


		/// <summary>
		/// Handles main ScreenSharer Frame Display Thread Loop.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		private void ProcessFramesToDisplay()
		{
			_isProcessingFramesToDisplay = true;

			// The flag is checked only between frames. Take blocks until a frame arrives or the
			// token is cancelled.
			while( DoDisplayFrames )
			{
				try
				{
					Frame frame = FramesToDisplay.Take( framesToDisplayCancellationTokenSource.Token );
					_currentKeyFrameId = frame.KeyFrameId;
					_currentFrameId = frame.FrameId;

					_mostRecentFrameTime = frame.SentTime;

					if( ScreenDecoder.DecodeFrame( frame.Data, frame.FrameLength ) )
					{
						var decodedImage = ScreenDecoder.GetDecodedImage( out var outputWidth, out var outputHeight );
						// Skips the frame count when no image is produced.
						if( decodedImage == null ) continue;

						SharerWidth = outputWidth;
						SharerHeight = outputHeight;

						// Refreshes on the first image or when the frame differs from the previous
						// one.
						bool refresh = ( CurrentOriginalImage == null || !frame.IsSameAsPrevious );
						CurrentOriginalImage = decodedImage;

						if( _isRecording && refresh )
						{
							// record screen session
							SessionRecorder.AddCurrentViewImage(CurrentOriginalImage, SharerWidth, SharerHeight);
						}

						if( refresh )
						{
							if( VideoRecordingState.GoingToRecord.Equals( SessionRecorder.Recorder.RecordingState ) || VideoRecordingState.Recording.Equals( SessionRecorder.Recorder.RecordingState ) )
							{
								// The frame number argument is evaluated here on the decode
								// thread; only the copy and AddImage run on the pool.
								ThreadPool.QueueUserWorkItem(
									delegate( object state )
							{
								var recordedFrameId = (long) state;
								var currentScreenCopy = decodedImage.Copy() as NSImage;
								if( currentScreenCopy != null )
								{
									SessionRecorder.Recorder.AddImage( recordedFrameId,
										new NSImageRecord
										{
											Timestamp = frame.SentTime,
											Width = (int) currentScreenCopy.CGImage.Width,
											Height = (int) currentScreenCopy.CGImage.Height,
											Image = currentScreenCopy,
											Cursor = IntPtr.Zero,
											MousePercentageX = SessionRecorder.MousePercentageX,
											MousePercentageY = SessionRecorder.MousePercentageY
										} );
								}
							}, SessionRecorder.Recorder.NextFrameNumber() - 1 );
							}
						}

						// Counts decoded frames only.
						NbFrames++;
					}
				}
				catch( OperationCanceledException )
				{
					Logger.Info( ClientMacResources.LError );
				}
				catch( Exception e )
				{
					Logger.Error( ClientMacResources.LCouldNotDecodeFrame, e );
				}
			}

			_isProcessingFramesToDisplay = false;
		}

		/// <summary>
		/// Blocks the caller until the FramesToDisplay queue is processed.
		/// </summary>
		public void WaitForFramesToDisplayProcessing()
		{
			// Polls every 100 ms and returns only after the loop has exited.
			while( _isProcessingFramesToDisplay )
			{
				Thread.Sleep( 100 );
			}
		}


		/// <summary>
		/// Adds the input frame if it is the expected one, outputs a new expected frame Id otherwise.
		/// If the input frame Id is the expected one, the method is guaranteed to:
		/// - Never schedule a frame before its KeyFrame
		/// - Never schedule a P-Frame in the middle of a sequence of frames
		/// See inline comments to understand what "in the middle of a sequence of frames" means in this method
		/// </summary>
		/// <param name="frame"></param>
		/// <param name="expectedFrame"></param>
		/// <returns>True if the input frame was added, false otherwise</returns>
		public bool AddToFramesToDisplayIfNextInSequenceOtherwiseSetNextFrameToProcess(Frame frame, out long expectedFrame)
		{
			// Stays -1 unless the frame is parked out of order.
			expectedFrame = -1;
			lock( _lock )
			{
				// Duplicates and frames older than the last one added are rejected.
				if( LastFrameAdded != null && frame.FrameId <= LastFrameAdded.FrameId )
				{
					Logger.DebugFormat( "Frame[{0}] - 0x{1} {2} - XXX - ALREADY ADDED {3}", frame.FrameId, frame.SentTime.ToString( DefaultSettings.LogTimeFormat ), frame.FrameLength, _currentFrameId );
					return false;
				}

				// we necessarily received at least 1 extra frame, because PInvokeCallback is synchronous
				// ==> the next packets are gonna be even more out of sequence
				// therefore we bail out of here and wait for the next packets to arrive
				if( LastFrameAdded != null && frame.FrameId > ( LastFrameAdded.FrameId + 1 ) && !frame.IsKeyFrame )
				{
					Logger.DebugFormat( "Frame[{0}] - 0x{1} {2} - XXX - OUT OF SEQUENCE {3}", frame.FrameId, frame.SentTime.ToString( DefaultSettings.LogTimeFormat ), frame.FrameLength, _currentFrameId );
					Logger.DebugFormat( "Out Of Order Frames [{0}]", OutOfOrderFrames.Count() );
					if( OutOfOrderFrames.Count == MaxAllowedOutOfOrderFrame )
					{
						var minFrameId = OutOfOrderFrames.Keys.Min();
						OutOfOrderFrames.TryRemove( minFrameId, out _ );
					}

					OutOfOrderFrames.TryAdd( frame.FrameId, frame );
					expectedFrame = LastFrameAdded.FrameId + 1;
					// out of order packet received, stop here, onto the next
					return false;
				}

				// The frame is queued before any parked followers so the display order stays
				// ascending.
				FramesToDisplay.Add( frame );
				LastFrameAdded = frame;

				// very happy path - this is a KeyFrame
				if( frame.IsKeyFrame )
				{
					// frames we absolutely should not have waited for,
					// supposedly the next one is our expected one
					var outOfOrderFramesBeforeKeyFrame = OutOfOrderFrames.Where( pair => pair.Value.KeyFrameId < frame.KeyFrameId ).Select( pair => pair.Key );
					int nbDropped = outOfOrderFramesBeforeKeyFrame.Count();
					if( nbDropped > 0 )
					{
						Logger.DebugFormat( "Dropped {0} before KeyFrame", nbDropped );
					}
					else
					{
						if( OutOfOrderFrames.Count() > 0 )
						{
							Logger.Debug( "Nothing to Drop!" );
						}
					}

					foreach( var outOfOrderFrameId in outOfOrderFramesBeforeKeyFrame )
					{
						OutOfOrderFrames.TryRemove( outOfOrderFrameId, out _ );
					}
				}

				// Drains consecutive parked frames. Example: last 10 with parked 11, 12 and 14
				// queues 11 and 12 and leaves 14 parked.
				while( OutOfOrderFrames.TryGetValue( LastFrameAdded.FrameId + 1, out var nextFrame ) )
				{
					// the very happy path - we schedule out of order frames missed so far
					Logger.DebugFormat( @"HEY ! FOUND A MATCH - ENQUEUING" );
					Logger.DebugFormat( @"Frame [{0}]", nextFrame.FrameId );
					FramesToDisplay.Add( nextFrame );
					LastFrameAdded = nextFrame;
					OutOfOrderFrames.TryRemove( nextFrame.FrameId, out _ );
				}

				// in any case we've handled this frame - nothing more to do!
				return true;
			}
		}

		public void ResetFrames()
		{
			// Changes the last frame object itself, so the next accepted id follows from 0.
			LastFrameAdded.FrameId = 0;
			LastFrameAdded.KeyFrameId = 0;
		}

		#endregion
	}
}
