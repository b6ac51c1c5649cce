/*
 * Shrinks images to a target box in several modes. Stretch ignores the aspect ratio, Fit places
 * the whole image centred in the box, FitAndCut returns a bitmap of exactly the aspect-kept size,
 * and every other mode scales up to cover the box and crops the centre. Scale asks
 * CalculateScaleSizes for a source rectangle, a destination rectangle and a bitmap size, then
 * draws the one onto the other. The per-mode helpers share factors computed as target size over
 * source size.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace RecordingApp.Core.DataModel.Images
{
    public class ImageScaler : IImageScaler
    {
        /// <summary>
        /// Records which side of the source matches the box exactly in fill mode; the other side is
        /// cropped. HorizontalFit keeps the full width, and VerticalFit keeps the full height.
        /// </summary>
        public enum FitType
        {
            None,
            VerticalFit,
            HorizontalFit
        }

        /// <summary>
        /// In Fit mode this brush paints the areas the image leaves uncovered; the
        /// constructor sets it to transparent.
        /// </summary>
        public Brush FillEmptyPixelsBrush { get; set; }

        public ImageScaler()
        {
            FillEmptyPixelsBrush = Brushes.Transparent;
        }

        public virtual Image Scale(Image image, int width, int height, ImageScalingMode mode)
        {
            // An image that already fits the box is returned as the same instance, so only larger
            // images produce a new bitmap.
            if (image.Width <= width && image.Height <= height)
                return image;

            Rectangle srcRect, destRect;
            Size dstDims;
            CalculateScaleSizes(image.Size, new Size(width, height), mode, out srcRect, out destRect, out dstDims);

            // Inflate moves the rectangle's corner back by one pixel on each axis and adds two to
            // its width and height, so the drawn image reaches slightly past every edge of the
            // bitmap.
            destRect.Inflate(1, 1);
            // The output keeps the source's pixel format, except that a palette-indexed one, which
            // Graphics cannot draw into, becomes 32-bit ARGB.
            var bitmap = new Bitmap(dstDims.Width, dstDims.Height,
                (image.PixelFormat & PixelFormat.Indexed) != 0 ? PixelFormat.Format32bppArgb : image.PixelFormat);

            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                // SourceCopy replaces the destination pixels instead of blending into them, so
                // transparency in the source is carried over as it is.
                graphics.CompositingMode = CompositingMode.SourceCopy;

                //Fit:Empty=Transparent background, Aspect=White background
                if (mode == ImageScalingMode.Fit)
                {
                    graphics.FillRectangle(this.FillEmptyPixelsBrush, 0, 0, dstDims.Width, dstDims.Height);
                }
                // Only srcRect of the source is drawn. In fill mode that is the centred crop; in
                // every other mode it is the whole image.
                graphics.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);
            }

            return bitmap;
        }

        private Rectangle AdjustDestinationRectangle(Rectangle destRect)
        {
            //to fix cracks
            return new Rectangle(destRect.X - 1, destRect.Y - 1, destRect.Width + 1, destRect.Height + 1);
        }

        /// <summary>
        /// Computes only geometry and touches no pixels. Stretch is handled first because it needs
        /// no scaling factors. Fit and FitAndCut share one helper, and every other mode goes to the
        /// fill helper.
        /// </summary>
        public virtual void CalculateScaleSizes(Size sourceSize, Size destinationSize, ImageScalingMode scalingMode,
          out Rectangle sourceRectangle, out Rectangle destinationRectangle, out Size destinationBitmapSize)
        {
            if (scalingMode == ImageScalingMode.Stretch)
            {
                CalculateStretchModeRectangles(sourceSize, destinationSize, out sourceRectangle, out destinationRectangle);
                destinationBitmapSize = new Size(destinationRectangle.Width, destinationRectangle.Height);
                return;
            }

            double horizontalFactor, verticalFactor;
            // For example, 1920x1080 into 640x480 gives a width factor of about 0.333 and a height
            // factor of about 0.444; a value below 1 means shrinking.
            CalculateScalingFactors(sourceSize, destinationSize, out horizontalFactor, out verticalFactor);

            if (scalingMode == ImageScalingMode.Fit || scalingMode == ImageScalingMode.FitAndCut)
                CalculateFitModeRectangles(sourceSize, destinationSize, horizontalFactor, verticalFactor, scalingMode, out sourceRectangle, out destinationRectangle, out destinationBitmapSize);
            else
                CalculateFillModeRectangles(sourceSize, destinationSize, horizontalFactor, verticalFactor, out sourceRectangle, out destinationRectangle, out destinationBitmapSize);
        }

        private static void CalculateStretchModeRectangles(Size originalSize, Size desiredSize, out Rectangle sourceRectangle, out Rectangle destinationRectangle)
        {
            // The whole source maps onto the whole target, so 1920x1080 into 640x480 is squeezed
            // horizontally.
            sourceRectangle = new Rectangle(0, 0, originalSize.Width, originalSize.Height);
            destinationRectangle = new Rectangle(0, 0, desiredSize.Width, desiredSize.Height);
        }

        private static void CalculateFitModeRectangles(Size sourceSize, Size destinationSize,
          double widthFactor, double heightFactor, ImageScalingMode scalingMode,
          out Rectangle sourceRectangle, out Rectangle destinationRectangle, out Size destinationBitmapSize)
        {
            // The smaller factor keeps the entire image inside the box: for 1920x1080 into 640x480
            // it is 0.333, which gives 640x360.
            double factorToUse = Math.Min(widthFactor, heightFactor);
            sourceRectangle = new Rectangle(0, 0, sourceSize.Width, sourceSize.Height);

            //Process each fit mode separately as these use the same code but differ in targets
            if (scalingMode == ImageScalingMode.FitAndCut)
            {
                // FitAndCut makes the bitmap exactly the scaled size, for example 640x360, so
                // there are no empty bands. The casts drop fractional pixels.
                destinationRectangle = new Rectangle(0, 0, (int)(sourceSize.Width * factorToUse), (int)(sourceSize.Height * factorToUse));
                destinationBitmapSize = new Size((int)(sourceSize.Width * factorToUse), (int)(sourceSize.Height * factorToUse));
                return;
            }

            // Fit always produces a bitmap of the requested box size.
            destinationBitmapSize = new Size(destinationSize.Width, destinationSize.Height);

            int height;

            //Fit:Empty -> Output Bitmap keeps set dimensions but doesn't Scaling doesn't fill all the destination rectanlge, remaining part is blank.
            if (widthFactor < heightFactor)
            {
                // Here the width factor limits the scale, so the image spans the full width and is
                // centred vertically: in the example the height is 360 and y is 240 - 180 = 60,
                // which leaves 60-pixel bands above and below.
                height = (int)(sourceSize.Height * factorToUse);
                destinationRectangle = new Rectangle(0, destinationSize.Height / 2 - height / 2, destinationSize.Width, height);
            }
            else
            {
                // Here the height factor limits the scale (equal factors also land here), so the
                // image spans the full height and is centred horizontally.
                var width = (int)(sourceSize.Width * factorToUse);
                destinationRectangle = new Rectangle(destinationSize.Width / 2 - width / 2, 0, width, destinationSize.Height);
            }
        }

        private static void CalculateFillModeRectangles(Size sourceSize, Size destinationSize,
          double widthFactor, double heightFactor, out Rectangle sourceRectangle, out Rectangle destinationRectangle, out Size destinationBitmapSize)
        {
            double scalingFactorToUse;
            FitType whichDimensionToFit;
            // The chosen factor is the one that covers the whole box. The uncovered excess on the
            // other axis is then cut from the source.
            DetermineScaleDirectionForFill(sourceSize, destinationSize, widthFactor, heightFactor, out scalingFactorToUse, out whichDimensionToFit);

            destinationBitmapSize = new Size(destinationSize.Width, destinationSize.Height);
            // In fill mode the whole bitmap is always painted.
            destinationRectangle = CalculateDestinationRectangleForFill(destinationSize);
            sourceRectangle = CalculateSourceRectangleForFill(sourceSize, destinationSize, whichDimensionToFit, scalingFactorToUse);
        }

        private static void CalculateScalingFactors(Size sourceSize, Size destinationSize, out double widthFactor, out double heightFactor)
        {
            widthFactor = (double)destinationSize.Width / sourceSize.Width;
            heightFactor = (double)destinationSize.Height / sourceSize.Height;
        }

        private static void DetermineScaleDirectionForFill(Size sourceSize, Size destinationSize,
            double widthFactor, double heightFactor, out double scalingFactorToUse, out FitType whichDimensionToFit)
        {
            // diffHeight is the width the source would have if scaled by the height factor, minus
            // the target width. diffWidth is the height it would have if scaled by the width
            // factor, minus the target height.
            double diffHeight = heightFactor * sourceSize.Width - destinationSize.Width;
            double diffWidth = widthFactor * sourceSize.Height - destinationSize.Height;

            // For 1080x1920 into 640x480, diffHeight is 270 - 640 < 0 and diffWidth is about 1138
            // - 480 >= 0, so the width factor of about 0.593 is used. Both differences can't be
            // negative at once, and when both are zero or positive (equal aspect ratios) the
            // height factor is used.
            if ((diffHeight < 0) && (diffWidth >= 0))
            {
                whichDimensionToFit = FitType.HorizontalFit;
                scalingFactorToUse = widthFactor;
                return;
            }

            whichDimensionToFit = FitType.VerticalFit;
            scalingFactorToUse = heightFactor;
        }

        private static Rectangle CalculateDestinationRectangleForFill(Size size)
        {
            return new Rectangle(0, 0, size.Width, size.Height);
        }

        private static Rectangle CalculateSourceRectangleForFill(Size sourceSize, Size destinationSize,
            FitType whichDimensionToFit, double scalingFactorToUse)
        {
            Rectangle sourceRectangle;

            if (whichDimensionToFit == FitType.HorizontalFit)
            {
                // For the 1080x1920 example, the height is 480 / 0.593 ≈ 810 and y is 960 - 405 =
                // 555, so the source rectangle is (0, 555, 1080, 810).
                var height = (int)(destinationSize.Height / scalingFactorToUse);
                sourceRectangle = new Rectangle(0, sourceSize.Height / 2 - height / 2, sourceSize.Width, height);
            }
            else
            {
                // For 1920x1080 into 640x480, the factor is about 0.444, the width is 640 / 0.444
                // ≈ 1440 and x is 960 - 720 = 240, so the source rectangle is (240, 0, 1440,
                // 1080).
                var width = (int)(destinationSize.Width / scalingFactorToUse);
                sourceRectangle = new Rectangle(sourceSize.Width / 2 - width / 2, 0, width, sourceSize.Height);
            }

            return sourceRectangle;
        }
    }
}
