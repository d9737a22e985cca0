using Common.Client.Abstractions;

namespace Common.Client.Mac
{
	/// <summary>
	/// Decodes the received screen frames into images through the platform's decoder.
	/// </summary>
	public class ScreenDecoder<TImage>
	{
		private readonly IScreenDecoder<TImage> _decoder;

		public ScreenDecoder( IScreenDecoder<TImage> decoder )
		{
			_decoder = decoder;
		}

		public bool DecodeFrame( byte[] data, int length )
		{
			return _decoder.Decode( data, length );
		}

		public TImage GetDecodedImage( out int width, out int height )
		{
			return _decoder.GetImage( out width, out height );
		}
	}
}
