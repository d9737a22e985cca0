/*
 * Maps macOS NSCursor objects to the program's CursorType values in both directions and draws a
 * cursor onto a captured screen image. The static constructor fills a type-to-handle table right
 * away. LoadCursors must run before GetSystemCursor can return anything but Arrow, because it
 * builds the cache of image bytes that GetSystemCursor matches against. That cache is filled from
 * the standard NSCursor class properties and from cursors that NSCursor class selectors named in
 * DefaultSettings return. OverlayCursor stands apart: it composites a ClientCursor onto a screen
 * buffer at a point given as fractions of the buffer size.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using Serilog;

namespace Common.Client.Mac
{
	public static class CursorHelper
	{
		/// <summary>
		/// Built from the arrow cursor on the first LoadCursors call and null before that.
		/// </summary>
		public static ClientCursor WhiteCursor;
		private static Dictionary< CursorType , IntPtr > _cursorHandles;
		private static Dictionary< IntPtr , CursorType > _systemCursorsType;
		/// <summary>
		/// Keyed by copies of cursor image bytes, so a cursor is identified by the content of its
		/// image rather than by its object handle.
		/// </summary>
		private static Dictionary< NSData , CursorType > _systemCursorsData;
		public static bool IsLoaded { get; private set; }

		static CursorHelper( )
		{
			_cursorHandles = new Dictionary< CursorType , IntPtr >();
			// Every CursorType first gets the arrow handle, so GetCursorHandle finds an entry for
			// each defined value and types not overridden below (such as Copy or Link) resolve to
			// the arrow.
			foreach( CursorType cursorType in Enum.GetValues( typeof( CursorType ) ) )
			{
				_cursorHandles[ cursorType ] = NSCursor.ArrowCursor.Handle;
			}

			_cursorHandles[ CursorType.Cross ] = NSCursor.CrosshairCursor.Handle;
			_cursorHandles[ CursorType.IBeam ] = NSCursor.IBeamCursor.Handle;
			_cursorHandles[ CursorType.SizeNS ] = NSCursor.ResizeUpDownCursor.Handle;
			_cursorHandles[ CursorType.SizeWE ] = NSCursor.ResizeLeftRightCursor.Handle;
			_cursorHandles[ CursorType.Hand ] = NSCursor.PointingHandCursor.Handle;

			_systemCursorsType = new Dictionary< IntPtr , CursorType >
			{
				{ NSCursor.ArrowCursor.Handle , CursorType.Arrow },
				{ NSCursor.CrosshairCursor.Handle , CursorType.Cross },
				{ NSCursor.IBeamCursor.Handle , CursorType.IBeam },
				{ NSCursor.ResizeUpDownCursor.Handle , CursorType.SizeNS },
				{ NSCursor.ResizeLeftRightCursor.Handle , CursorType.SizeWE },
				{ NSCursor.PointingHandCursor.Handle , CursorType.Hand }
			};

			// Stays empty until LoadCursors runs, so until then every lookup in GetSystemCursor
			// misses and returns Arrow.
			_systemCursorsData = new Dictionary< NSData , CursorType >();
		}

		public static void LoadCursors( )
		{
			// Later calls skip the loading, and IsLoaded ends up true even if loading logged an
			// error.
			if( IsLoaded == false )
			{
				WhiteCursor = new ClientCursor( NSCursor.ArrowCursor );
				LoadSystemCursors();
			}

			IsLoaded = true;
		}

		/// <summary>
		/// Load all cursors from PrivateFrameworks and build our cache.
		/// </summary>
		private static void LoadSystemCursors( )
		{
			_systemCursorsData.Clear();

			LoadSystemCursor( NSCursor.ArrowCursor, CursorType.Arrow );
			LoadSystemCursor( NSCursor.CrosshairCursor , CursorType.Cross );
			LoadSystemCursor( NSCursor.IBeamCursor , CursorType.IBeam );
			LoadSystemCursor( NSCursor.ResizeUpDownCursor , CursorType.SizeNS );
			LoadSystemCursor( NSCursor.ResizeLeftRightCursor , CursorType.SizeWE );
			LoadSystemCursor( NSCursor.PointingHandCursor , CursorType.Hand );

			// Runs after the standard cursors, so if a selector cursor has the same image bytes as
			// one already cached, the earlier type is kept.
			LoadCursorsFromDefaults();
		}

		/// <summary>
		/// Load all cursors from DefaultSettings and cache them, so we don't need to load them at runtime when we need 'em.
		/// </summary>
		private static void LoadCursorsFromDefaults( )
		{
			// All four loads share one try, so an exception in one skips the loads after it and
			// only a log entry remains.
			try
			{
				//Resize NorthSouth
				LoadSystemCursor( GetCursor( DefaultSettings.ResizeUpDownSelector ), CursorType.SizeNS );

				//Resize WestEast
				LoadSystemCursor( GetCursor( DefaultSettings.ResizeLeftRightSelector ), CursorType.SizeWE );

				//CopyDragCursor
				LoadSystemCursor( GetCursor( DefaultSettings.DragCopyCursorSelector ), CursorType.Copy );

				//DragLink
				LoadSystemCursor( GetCursor( DefaultSettings.DragLinkSelector ), CursorType.Link );
			}
			catch( Exception e )
			{
				Log.Error( e, CoreIosResources.LCouldNotLoadSystemCursors );
			}
		}


		/// <summary>
		/// Gets the NSCursor returned by the given NSCursor class selector.
		/// </summary>
		/// <param name="defaultSelector">Default selector.</param>
		private static NSCursor GetCursor(string defaultSelector)
		{
			// Returns null when the selector is empty, the class cannot be found, or the class
			// does not respond to the selector, and LoadSystemCursor ignores null.
			if( string.IsNullOrEmpty( defaultSelector ) )
				return null;

			var nsCursorClass = Class.GetHandle( typeof(NSCursor) );
			if( nsCursorClass == IntPtr.Zero )
				return null;

			// The NSCursor class object is the receiver, so the selector is sent as a class
			// method.
			var cursorObject = Runtime.GetNSObject( nsCursorClass );
			if( cursorObject == null )
				return null;

			var selector = new Selector( defaultSelector );

			if( !cursorObject.RespondsToSelector( selector ) )
				return null;

			return cursorObject.PerformSelector( selector ) as NSCursor;
		}

		private static void LoadSystemCursor( NSCursor nsCursor , CursorType cursorType )
		{
			if( nsCursor == null )
				return;

			// add NSCursor image data into _systemCursorsData, so we know which internal type it is
			var systemCursorData = nsCursor.Image.CGImage.DataProvider.CopyData();
			// The first type stored for given image bytes wins, and later duplicates are ignored.
			if( systemCursorData != null && !_systemCursorsData.ContainsKey( systemCursorData ) )
				_systemCursorsData[ systemCursorData ] = cursorType;
		}

		public static CursorType GetSystemCursor( NSCursor nsCursor )
		{
			try
			{
				// The pool releases native objects created while copying the image data.
				using( NSAutoreleasePool mem = new NSAutoreleasePool() )
				{
					using( NSData systemCursorData = nsCursor.Image.CGImage.DataProvider.CopyData() )
					{
						if( _systemCursorsData.ContainsKey( systemCursorData ) )
						{
							return _systemCursorsData[ systemCursorData ];
						}
					}
				}
			}
			catch( Exception exception )
			{
				Log.Error( exception , CoreIosResources.LCursorIdentifierFailure );
			}

			// Arrow is the fallback both for an unknown image and for any exception during the
			// lookup.
			return CursorType.Arrow;
		}

		public static CursorType GetCurrentSystemCursor()
		{
			return GetSystemCursor( NSCursor.CurrentSystemCursor );
		}

		public static IntPtr GetCursorHandle( CursorType cursorType )
		{
			return _cursorHandles[ cursorType ];
		}

		/// <summary>
		/// Overlay the mouse cursor on the screenbuffer
		/// </summary>
		public static NSImage OverlayCursor( NSImage screenBuffer , ClientCursor clientCursor , float xRatio, float yRatio )
		{
			// Returns null when there is no bitmap to draw on.
			if( screenBuffer == null || screenBuffer.CGImage == null )
				return null;

			NSImage screenBufferWithCursor = null;

			try
			{
				var cursorImage = clientCursor.Image;

				// The rectangle origin is its bottom-left corner, so the cursor height minus
				// HotSpot.Y is subtracted to put the hotspot on the target point: width 1000,
				// xRatio 0.5, HotSpot.X 4 gives x 496; height 800, yRatio 0.25, cursor height 32,
				// HotSpot.Y 4 gives y 200 − 28 = 172.
				var offset = new CGPoint( ( xRatio * screenBuffer.Size.Width ) - clientCursor.HotSpot.X ,
					( yRatio * screenBuffer.Size.Height ) - ( cursorImage.Size.Height - clientCursor.HotSpot.Y ) );

				var cursorRect = new CGRect( offset , new CGSize( cursorImage.Size.Width , cursorImage.Size.Height ) );

				var cursor = cursorImage.AsCGImage( ref cursorRect , null , null );
				if( cursor == null )
					return null;

				var screenBufferRect = new CGRect( 0 , 0 , screenBuffer.CGImage.Width , screenBuffer.CGImage.Height );

				var bitsPerComponent = screenBuffer.CGImage.BitsPerComponent;
				var bytesPerPixel = screenBuffer.CGImage.BitsPerPixel / 8;
				// Row stride is width times bytes per pixel, with no padding.
				var bytesPerRow = screenBuffer.CGImage.Width * bytesPerPixel;

				// IntPtr.Zero lets the context allocate its own pixel memory, and it reuses the
				// source's color space and bitmap info so the copy has the same pixel format.
				using( var context = new CGBitmapContext( IntPtr.Zero , screenBuffer.CGImage.Width , screenBuffer.CGImage.Height ,
					bitsPerComponent , bytesPerRow , screenBuffer.CGImage.ColorSpace , screenBuffer.CGImage.BitmapInfo ) )
				{
					try
					{
						//redraw screenBuffer in new context
						context.DrawImage( screenBufferRect , screenBuffer.CGImage );

						//add new screenBuffer with cursor
						context.DrawImage( cursorRect , cursor );

						// If drawing throws, this assignment is skipped and the method returns
						// null.
						screenBufferWithCursor = new NSImage( context.ToImage() , new CGSize( (float)screenBuffer.CGImage.Width , (float)screenBuffer.CGImage.Height ) );
					}
					catch( Exception exception )
					{
						Log.Error( exception , CoreIosResources.LCursorOverlayDrawFailure );
					}
				}
			}
			catch( Exception exception )
			{
				Log.Error( exception , CoreIosResources.LCursorOverlaySystemCursorFailure );
			}

			return screenBufferWithCursor;
		}
	}
}
