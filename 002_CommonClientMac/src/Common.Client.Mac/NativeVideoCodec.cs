using System;
using Common.Client.Mac.Vpx;

namespace Common.Client.Mac
{
	/// <summary>
	/// The VP8 decoder, encoder and WebM recorder of libvpxcpp (VpxNative), as the video classes call them.
	/// </summary>
	public static class NativeVideoCodec
	{
		/// <summary>libvpx's VPX_DL_REALTIME: screen frames are encoded as fast as they come.</summary>
		private const Int32 RealtimeDeadline = 1;

		public static IntPtr CreateDecoder()
		{
			return VpxNative.DecoderCreate();
		}

		public static Boolean Decode(IntPtr decoder, Byte[] data, Int32 length)
		{
			return VpxNative.DecoderDecode(decoder, data, length);
		}

		/// <summary>The next decoded frame as R, G, B, X pixels (width * 4 bytes a row), or IntPtr.Zero.</summary>
		public static IntPtr GetDecodedFrame(IntPtr decoder, out Int32 width, out Int32 height)
		{
			return VpxNative.DecoderDecodeNext(decoder, out width, out height);
		}

		public static void DestroyDecoder(IntPtr decoder)
		{
			VpxNative.DecoderDestroy(decoder);
		}

		public static IntPtr CreateEncoder(Int32 width, Int32 height, Int32 frameRate, Int32 bitRate, VpxNative.EncodedFrameCallback callback)
		{
			return VpxNative.EncoderCreate(width, height, bitRate, frameRate, callback);
		}

		/// <summary>
		/// Encodes B, G, R, A pixels whose rows are stride bytes apart; libvpxcpp takes rows of width * 4 bytes.
		/// </summary>
		public static Int32 Encode(IntPtr encoder, Byte[] data, Int32 width, Int32 height, Int64 timestamp, Boolean forceKeyFrame, Boolean flush, Int32 stride)
		{
			var rowLength = width * 4;
			if (stride != rowLength)
			{
				var packed = new Byte[rowLength * height];
				for (var row = 0; row < height; row++)
				{
					Buffer.BlockCopy(data, row * stride, packed, row * rowLength, rowLength);
				}
				data = packed;
			}

			return VpxNative.EncoderEncode(encoder, data, width, height, timestamp, forceKeyFrame, flush, RealtimeDeadline);
		}

		public static void DestroyEncoder(IntPtr encoder)
		{
			VpxNative.EncoderDestroy(encoder);
		}

		/// <summary>Opens a WebM file with one VP8 track at path.</summary>
		public static IntPtr CreateRecorder(String path, Int32 width, Int32 height, Int32 frameRate)
		{
			return VpxNative.WebMWriterCreate(path, width, height, frameRate, 1);
		}

		/// <summary>Writes an encoded frame (timestamp in nanoseconds) into the recorder's file.</summary>
		public static void SendEncodedFrame(IntPtr recorder, Byte[] data, Int32 length, Boolean keyFrame, Int64 timestamp)
		{
			VpxNative.WebMWriterAddFrame(recorder, data, length, keyFrame, timestamp);
		}

		/// <summary>Finishes and closes the recorder's file.</summary>
		public static void DestroyRecorder(IntPtr recorder)
		{
			VpxNative.WebMWriterDestroy(recorder);
		}
	}
}
