using Common.Streaming;
using SupremoCS.Common;

namespace Common.Client.VideoPerformance
{
    /// <summary>
    /// Works out how many round-trip samples VideoQualityManager needs before it judges a quality:
    /// the frames the quality encodes during one check period (each frame sent gives one sample).
    /// </summary>
    public static class StabilityCalculator
    {
        private const int CHECK_PERIOD_SECONDS = 5;

        public static void ComputeDegradingStepFromMeasureRtt(VideoQuality quality, out int framesPerSecond, out double frameIntervalMs, out int checkPeriodSeconds, out int checkThreshold)
        {
            CaptureConfig.GetFrameRates(quality, out _, out _, out framesPerSecond, out _);
            frameIntervalMs = 1000d / framesPerSecond;
            checkPeriodSeconds = CHECK_PERIOD_SECONDS;
            checkThreshold = framesPerSecond * checkPeriodSeconds;
        }
    }
}
