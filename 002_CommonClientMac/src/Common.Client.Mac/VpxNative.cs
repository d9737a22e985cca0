/*
 * Declares the managed entry points into a native VP8 and WebM library. Each Create call returns
 * an opaque handle that later calls take first and the matching Destroy releases. Decoding is
 * pull-based: data goes in through DecoderDecode and frames come out of DecoderDecodeNext, while
 * encoded output arrives through the callback given at encoder creation.
 */
namespace Common.Client.Mac.Vpx;

using System;

/// <summary>VP8 codec and WebM writer - native P/Invoke to libvpxcpp.dylib</summary>
public static class VpxNative
{
	[System.Runtime.InteropServices.DllImport("libvpxcpp.dylib", EntryPoint = "DecoderCreate")]
	internal extern static nint DecoderCreate();

	[System.Runtime.InteropServices.DllImport("libvpxcpp.dylib", EntryPoint = "DecoderDecode")]
	internal extern static bool DecoderDecode(nint decoder, byte[] data, int length);

	/// <summary>
	/// Returns a native pointer to a decoded frame plus its dimensions, after DecoderDecode on the
	/// same handle.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("libvpxcpp.dylib", EntryPoint = "DecoderDecodeNext")]
	internal extern static nint DecoderDecodeNext(nint decoder, out int width, out int height);

	[System.Runtime.InteropServices.DllImport("libvpxcpp.dylib", EntryPoint = "DecoderDestroy")]
	internal extern static void DecoderDestroy(nint decoder);

	/// <summary>
	/// Keep the callback delegate referenced while native code may invoke it, or the garbage
	/// collector can reclaim it.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("libvpxcpp.dylib", EntryPoint = "EncoderCreate", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	internal extern static nint EncoderCreate(int width, int height, int bitrate, int frameRate, EncodedFrameCallback callback);

	[System.Runtime.InteropServices.DllImport("libvpxcpp.dylib", EntryPoint = "EncoderEncode", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	internal extern static int EncoderEncode(nint encoder, byte[] frame, int width, int height, long timestamp, bool forceKeyFrame, bool flush, int deadline);

	[System.Runtime.InteropServices.DllImport("libvpxcpp.dylib", EntryPoint = "EncoderDestroy")]
	internal extern static void EncoderDestroy(nint encoder);
	
	/// <summary>
	/// Frame rate is a fraction: 30000 over 1001 gives about 29.97 fps.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("libvpxcpp.dylib", EntryPoint = "WebMWriterCreate", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
	public extern static nint WebMWriterCreate(string path, int width, int height, int frameRateNumerator, int frameRateDenominator);

	[System.Runtime.InteropServices.DllImport("libvpxcpp.dylib", EntryPoint = "WebMWriterDestroy")]
	public extern static void WebMWriterDestroy(nint writer);

	[System.Runtime.InteropServices.DllImport("libvpxcpp.dylib", EntryPoint = "WebMWriterAddFrame")]
	public extern static void WebMWriterAddFrame(nint writer, byte[] data, int length, bool keyFrame, long timestamp);

	/// <summary>
	/// SizeParamIndex = 1 makes the marshaller copy length bytes into a new managed array per call.
	/// </summary>
	[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
	public delegate void EncodedFrameCallback([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] data, int length, bool keyFrame, long timestamp, bool lastPartition);
}
