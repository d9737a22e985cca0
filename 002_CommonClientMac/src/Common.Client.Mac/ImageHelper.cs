/*
 * Extension methods that turn an NSColor into a solid Core Image color, tint an NSImage by using
 * its alpha as a mask, and scale an NSImage to fit inside a bounding box without changing its
 * aspect ratio.
 */
using System;
using AppKit;
using CoreGraphics;
using CoreImage;
using Foundation;

namespace Common.Client.Mac
{
    /// <summary>
    /// GUI Extension for CIColor
    /// </summary>
    public static class GuiCIColorExt
    {
        /// <summary>
        /// Creates a new CIImage from a NSColor.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static CIImage ToCIImage(this NSColor color)
        {
            // Alpha is fixed at 1, so the color's own alpha is not carried into the CIImage.
            return new CIImage(new CIColor(color.RedComponent , color.GreenComponent , color.BlueComponent , 1 ));
        }
    }

    /// <summary>
    /// GUI Extension for NSImage.
    /// </summary>
    public static class GuiNSImageExt
    {
        /// <summary>
        /// Applies a colored mask on the image.
        /// </summary>
        /// <param name="image"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        public static NSImage ApplyColoredMask( this NSImage image, GuiColor color , CIImage backGroundImage = null)
        {
            // The GuiColor components become a calibrated RGBA NSColor, and the work is passed to
            // the NSColor overload.
            var nscolor = NSColor.FromCalibratedRgba(color.R, color.G, color.B, color.A);
            return image.ApplyColoredMask(nscolor , backGroundImage );
        }

        public static NSImage ApplyColoredMask(this NSImage image, NSColor color, CIImage backGroundImage = null)
        {
            if (backGroundImage == null)
            {
                // With an empty background, pixels outside the mask come out transparent.
                backGroundImage = CIImage.EmptyImage;
            }
            NSImage outputImage;
            using (NSAutoreleasePool mem = new NSAutoreleasePool())
            {
                using (CIImage colorImage = color.ToCIImage())
                {
                    var size = image.Size;
                    // The image's TIFF data becomes the mask: where its alpha is high the solid
                    // color shows, and where it is low the background shows.
                    var mask = new CIImage(image.AsTiff());



                    CIBlendWithAlphaMask blendFilter = new CIBlendWithAlphaMask
                    {
                        MaskImage = mask,
                        BackgroundImage = backGroundImage,
                        InputImage = colorImage
                    };

                    var ciOutputImage = blendFilter.OutputImage;

                    // The blend is rendered over the image's AlignmentRect and wrapped at the
                    // original size.
                    outputImage = new NSImage(new CIContext(new CIContextOptions()).CreateCGImage(ciOutputImage, image.AlignmentRect), size);
                }
            }

            return outputImage;
        }

        /// <summary>
        /// Resizes the image so that it fits within the given bounds.
        /// </summary>
        /// <param name="srcImage">Image to resize, replaced by the resized image.</param>
        /// <param name="maxWidth">Maximum width.</param>
        /// <param name="maxHeight">Maximum height.</param>
        public static void ResizeImage( ref NSImage srcImage , nfloat maxWidth , nfloat maxHeight )
        {
            // Wider-than-tall images are first fitted to maxWidth, and others to maxHeight; the
            // two checks below then shrink the result if it still overflows, e.g. 400×300 into
            // 200×100 gives ratio 1.33, then 200×150, then 133.3×100.
            var imgratio = srcImage.Size.Width / srcImage.Size.Height;
            nfloat destinationWidth = 0;
            nfloat destinationHeight = 0;

            if( imgratio > 1 )
            {
                destinationWidth = maxWidth;
                destinationHeight = maxWidth / imgratio;
            }
            else
            {
                destinationHeight = maxHeight;
                destinationWidth = maxHeight * imgratio;
            }

            // make sure we fit in..
            if( destinationWidth > maxWidth )
            {
                destinationHeight = maxWidth * destinationHeight / destinationWidth;
                destinationWidth = maxWidth;
            }

            if( destinationHeight > maxHeight )
            {
                destinationWidth = destinationWidth * maxHeight / destinationHeight;
                destinationHeight = maxHeight;
            }

            var newSize = new CGSize( destinationWidth , destinationHeight );

            // The source is drawn scaled into a new image by using focus locking, with source-over
            // compositing at full opacity.
            var outputImage = new NSImage( newSize );
            outputImage.LockFocus();
            srcImage.Draw( new CGRect( 0 , 0 , destinationWidth , destinationHeight ) , new CGRect( 0 , 0 , srcImage.Size.Width , srcImage.Size.Height ) , NSCompositingOperation.SourceOver , (nfloat)1.0 );
            outputImage.UnlockFocus();

            // The caller's variable is replaced with the new image.
            srcImage = outputImage;
        }
    }
}
