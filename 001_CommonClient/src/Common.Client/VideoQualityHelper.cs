/*
 * Moves a VideoQuality along the ladder VeryLow, Low, Medium, High, VeryHigh, and draws a random
 * number whose range grows with the quality.
 */
using Common.Streaming;

namespace Common.Client
{
	public static class VideoQualityHelper
	{
		/// <summary>
		/// Moves down by steps levels and stops at VeryLow; steps below 1 count as 1. For example,
		/// High with 2 steps gives Low, and VeryHigh with 5 gives VeryLow. A value outside the five
		/// levels gives Uninitialized.
		/// </summary>
		public static VideoQuality Decrease(VideoQuality quality, int steps = 1)
		{
			if (steps < 1)
			{
				steps = 1;
			}
			switch (quality)
			{
				case VideoQuality.VeryLow:
					return VideoQuality.VeryLow;
				case VideoQuality.Low:
					return VideoQuality.VeryLow;
				case VideoQuality.Medium:
					if (steps > 1)
					{
						return VideoQuality.VeryLow;
					}
					return VideoQuality.Low;
				case VideoQuality.High:
					if (steps > 2)
					{
						return VideoQuality.VeryLow;
					}
					if (steps > 1)
					{
						return VideoQuality.Low;
					}
					return VideoQuality.Medium;
				case VideoQuality.VeryHigh:
					if (steps > 3)
					{
						return VideoQuality.VeryLow;
					}
					if (steps > 2)
					{
						return VideoQuality.Low;
					}
					if (steps > 1)
					{
						return VideoQuality.Medium;
					}
					return VideoQuality.High;
				default:
					return VideoQuality.Uninitialized;
			}
		}

		/// <summary>
		/// Moves up one level; VeryHigh and any value outside the ladder come back unchanged.
		/// </summary>
		public static VideoQuality Increase(VideoQuality quality)
		{
			switch (quality)
			{
				case VideoQuality.VeryLow:
					return VideoQuality.Low;
				case VideoQuality.Low:
					return VideoQuality.Medium;
				case VideoQuality.Medium:
					return VideoQuality.High;
				case VideoQuality.High:
					return VideoQuality.VeryHigh;
				default:
					return quality;
			}
		}

		public static int GetRandomValue(VideoQuality quality)
		{
			// The upper bound of Next is exclusive, so VeryLow always gives 1 and VeryHigh gives 1
			// to 69. A value outside the five levels gives 0.
			System.Random random = new System.Random();
			int value;
			switch (quality)
			{
				case VideoQuality.VeryLow:
					value = random.Next(1, 2);
					break;
				case VideoQuality.Low:
					value = random.Next(1, 10);
					break;
				case VideoQuality.Medium:
					value = random.Next(1, 30);
					break;
				case VideoQuality.High:
					value = random.Next(1, 45);
					break;
				case VideoQuality.VeryHigh:
					value = random.Next(1, 70);
					break;
				default:
					value = 0;
					break;
			}
			return value;
		}
	}
}
