using System.Drawing;

namespace RecordingApp.Core.DataModel.Images
{
	/// <summary>
	/// Interface to image scaling helper methods
	/// </summary>
	public interface IImageScaler
	{
		/// <summary>
		/// Scales an image given a width and height
		/// </summary>
		/// <param name="image">Image to scale</param>
		/// <param name="width">Destination width</param>
		/// <param name="height">Destination height</param>
		/// <param name="mode">Scaling mode</param>
		/// <returns>Scaled image object</returns>
		Image Scale(Image image, int width, int height, ImageScalingMode mode);

		/// <summary>
		/// Brush used to fill empty pixels when scaling a bitmap.
		/// Only relevant in Fit scaling mode when target aspect
		/// differs from source aspect.
		/// </summary>
		Brush FillEmptyPixelsBrush { get; set; }

		/// <summary>
		/// Calculate destination coordinates and source coordinates for bitmap scaling given an
		/// image size and a destination size. Some content may not fit in destination
		/// depending on the selected scalingMode.
		/// </summary>
		/// <param name="sourceSize">The width and height of the source image</param>
		/// <param name="destinationSize">The destination width and height</param>
		/// <param name="scalingMode">Destination/source crop behavior</param>
		/// <param name="sourceRectangle">Rectangle in source image to scale from</param>
		/// <param name="destinationRectangle">Rextangle in destination to scale to</param>
		/// <param name="destinationBitmapSize">The bitmap size of the destination rectangle</param>
		void CalculateScaleSizes(Size sourceSize, Size destinationSize,
		                         ImageScalingMode scalingMode,
		                         out Rectangle sourceRectangle,
		                         out Rectangle destinationRectangle,
		                         out Size destinationBitmapSize);
	}

	/// <summary>
	/// Determines cropping behavior when scaling images, which have different aspects than target includes
	/// </summary>
	public enum ImageScalingMode
	{
		/// <summary>
		/// Scale image while preserving source aspect ratio (so there will be white space around it)
		/// </summary>
		Fit,
		/// <summary>
		/// Scale image while preserving source aspect ratio, but cut away all the sides that
		/// fall outside of the target rectangle
		/// </summary>
		FitAndCut,

		/// <summary>
		/// Scale image to fill the whole target: May be deformed (not preserving aspect ratio)
		/// </summary>
		Fill,
		/// <summary>
		/// Scale image to fill the whole target, but fill only the part of the source image that has the same
		/// aspect ratio as the target
		/// </summary>
		Stretch
	}
}
