// Stand-in for the TIFF coding of Apple's ImageIO (behind AppKit's NSImage.AsTiff and CoreImage's
// CIImage from data): baseline little-endian TIFF, one uncompressed strip of 8-bit RGB or RGBA pixels.
using System;
using System.Buffers.Binary;
using CoreGraphics;

namespace Foundation
{
    internal static class Tiff
    {
        private const int EntryCount = 10;
        private const int BitsOffset = 8 + 2 + EntryCount * 12 + 4;
        private const int PixelsOffset = BitsOffset + 8;

        /// <summary>The image as RGBA with unassociated alpha.</summary>
        public static byte[] Encode( CGImage image )
        {
            int width = (int)image.Width, height = (int)image.Height;
            var layout = new PixelLayout( CGBitmapFlags.Last );
            var tiff = new byte[ PixelsOffset + width * height * 4 ];
            var span = tiff.AsSpan();

            span[ 0 ] = span[ 1 ] = (byte)'I';
            BinaryPrimitives.WriteUInt16LittleEndian( span.Slice( 2 ) , 42 );
            BinaryPrimitives.WriteUInt32LittleEndian( span.Slice( 4 ) , 8 );
            BinaryPrimitives.WriteUInt16LittleEndian( span.Slice( 8 ) , EntryCount );

            var entries = new ( ushort tag , ushort type , uint count , uint value )[]
            {
                ( 256 , 4 , 1 , (uint)width ), ( 257 , 4 , 1 , (uint)height ), ( 258 , 3 , 4 , BitsOffset ), ( 259 , 3 , 1 , 1 ),
                ( 262 , 3 , 1 , 2 ), ( 273 , 4 , 1 , PixelsOffset ), ( 277 , 3 , 1 , 4 ), ( 278 , 4 , 1 , (uint)height ),
                ( 279 , 4 , 1 , (uint)( width * height * 4 ) ), ( 338 , 3 , 1 , 2 )
            };
            for( int i = 0 ; i < entries.Length ; i++ )
            {
                var entry = span.Slice( 10 + i * 12 );
                BinaryPrimitives.WriteUInt16LittleEndian( entry , entries[ i ].tag );
                BinaryPrimitives.WriteUInt16LittleEndian( entry.Slice( 2 ) , entries[ i ].type );
                BinaryPrimitives.WriteUInt32LittleEndian( entry.Slice( 4 ) , entries[ i ].count );
                BinaryPrimitives.WriteUInt32LittleEndian( entry.Slice( 8 ) , entries[ i ].value );
            }
            for( int i = 0 ; i < 4 ; i++ )
                BinaryPrimitives.WriteUInt16LittleEndian( span.Slice( BitsOffset + i * 2 ) , 8 );

            for( int row = 0 ; row < height ; row++ )
            {
                for( int col = 0 ; col < width ; col++ )
                    layout.Write( tiff , PixelsOffset + ( row * width + col ) * 4 , image.Read( col , row ) );
            }
            return tiff;
        }

        /// <summary>The image of a TIFF in the form Encode writes (3 or 4 samples); null for any other data.</summary>
        public static CGImage Decode( byte[] tiff )
        {
            var span = (ReadOnlySpan< byte >)tiff;
            if( tiff.Length < 8 || span[ 0 ] != 'I' || span[ 1 ] != 'I' || BinaryPrimitives.ReadUInt16LittleEndian( span.Slice( 2 ) ) != 42 )
                return null;

            var ifd = (int)BinaryPrimitives.ReadUInt32LittleEndian( span.Slice( 4 ) );
            uint width = 0, height = 0, strip = 0, samples = 1, compression = 1, extra = 0;
            for( int i = 0 ; i < BinaryPrimitives.ReadUInt16LittleEndian( span.Slice( ifd ) ) ; i++ )
            {
                var entry = span.Slice( ifd + 2 + i * 12 );
                var type = BinaryPrimitives.ReadUInt16LittleEndian( entry.Slice( 2 ) );
                var value = type == 3 ? BinaryPrimitives.ReadUInt16LittleEndian( entry.Slice( 8 ) ) : BinaryPrimitives.ReadUInt32LittleEndian( entry.Slice( 8 ) );
                switch( BinaryPrimitives.ReadUInt16LittleEndian( entry ) )
                {
                    case 256: width = value; break;
                    case 257: height = value; break;
                    case 259: compression = value; break;
                    case 273: strip = value; break;
                    case 277: samples = value; break;
                    case 338: extra = value; break;
                }
            }

            if( compression != 1 || ( samples != 3 && samples != 4 ) || strip + width * height * samples > tiff.Length )
                return null;

            var flags = samples == 3 ? CGBitmapFlags.None : extra == 1 ? CGBitmapFlags.PremultipliedLast : CGBitmapFlags.Last;
            var pixels = span.Slice( (int)strip , (int)( width * height * samples ) ).ToArray();
            return new CGImage( (int)width , (int)height , 8 , (int)samples * 8 , (int)( width * samples ) , CGColorSpace.CreateSrgb() , flags ,
                new CGDataProvider( pixels ) , null , false , CGColorRenderingIntent.Default );
        }
    }
}
