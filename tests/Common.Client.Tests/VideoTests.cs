using Common.Client.VideoPerformance;
using Common.Streaming;
using SupremoCS.Common;
using Xunit;

namespace Common.Client.Tests
{
    [Collection("ClientConfig")]
    public class VideoTests
    {
        private static readonly TimeSpan RecheckWait = TimeSpan.FromSeconds(5.2);

        public VideoTests()
        {
            ClientConfig.VideoQuality = VideoQuality.Automatic;
        }

        private static void AddSamples(VideoQualityManager manager, int count, Func<int, double> rttMs)
        {
            for (int i = 0; i < count; i++)
            {
                manager.CalculateRoundTripTime(DateTime.UtcNow - TimeSpan.FromMilliseconds(rttMs(i)));
            }
        }

        [Theory]
        [InlineData(5, VideoQuality.High)] // spread of 72, 115 and 159 ms: one, two and three steps
        [InlineData(8, VideoQuality.Medium)]
        [InlineData(11, VideoQuality.Low)]
        public void ScatteredRisingRoundTripsLowerTheQualityBySpread(int msPerSample, VideoQuality expected)
        {
            var manager = new VideoQualityManager();
            Assert.Equal(VideoQuality.VeryHigh, manager.CurrentVideoQuality);

            AddSamples(manager, 48, i => 10 + i * msPerSample);
            Assert.False(manager.Recalculate(out _));
            AddSamples(manager, 2, i => 10 + (48 + i) * msPerSample);

            Assert.True(manager.Recalculate(out VideoQuality quality));
            Assert.Equal(expected, quality);
            Assert.Equal(expected, manager.CurrentVideoQuality);
        }

        [Fact]
        public void ScatteredFallingRoundTripsKeepTheQuality()
        {
            var manager = new VideoQualityManager();
            AddSamples(manager, 50, i => 10 + (50 - i) * 8);
            Assert.False(manager.Recalculate(out _));
        }

        [Fact]
        public void SteadyRoundTripsRaiseOneStepUntilTheDegradingWatchStopsIt()
        {
            var manager = new VideoQualityManager();
            Func<int, double> scattered = i => 10 + i * 5, steady = i => 20;

            AddSamples(manager, 50, scattered);
            Assert.True(manager.Recalculate(out _));
            Assert.Equal(VideoQuality.High, manager.CurrentVideoQuality);

            AddSamples(manager, 50, steady);
            Assert.False(manager.Recalculate(out _)); // too early after the last change
            Thread.Sleep(RecheckWait);
            Assert.True(manager.Recalculate(out VideoQuality raised));
            Assert.Equal(VideoQuality.VeryHigh, raised);

            Thread.Sleep(RecheckWait);
            AddSamples(manager, 50, scattered);
            Assert.True(manager.Recalculate(out _));
            Assert.Equal(VideoQuality.High, manager.CurrentVideoQuality);

            // it fell from VeryHigh twice: it may not rise back to it
            AddSamples(manager, 50, steady);
            Thread.Sleep(RecheckWait);
            Assert.False(manager.Recalculate(out _));
            Assert.Equal(VideoQuality.High, manager.CurrentVideoQuality);
        }

        [Fact]
        public void StoredFixedQualityIsNeverRecalculated()
        {
            var manager = new VideoQualityManager();
            manager.UpdateQuality(VideoQuality.Low);
            Assert.Equal(VideoQuality.Low, ClientConfig.VideoQuality);
            Assert.Equal(VideoQuality.Low, manager.CurrentVideoQuality);

            AddSamples(manager, 50, i => 10 + i * 11);
            Assert.False(manager.Recalculate(out _));
            Assert.Equal(VideoQuality.Low, new VideoQualityManager().CurrentVideoQuality);
        }

        [Fact]
        public void IvcEnabledIgnoresSamplesAndNewConnectionDispatcherClearsThemWithItsThreshold()
        {
            var manager = new VideoQualityManager { IvcEnabled = true };
            AddSamples(manager, 10, i => 100);
            Assert.Equal(0, manager.GetAverageRoundTripTimes());

            manager.IvcEnabled = false;
            AddSamples(manager, 10, i => 100);
            manager.UpdateQuality(VideoQuality.Medium, false);
            manager.NewConnectionDispatcher();
            Assert.False(manager.IvcEnabled);
            Assert.Equal(0, manager.GetAverageRoundTripTimes());

            // Medium: 4 frames/s over a check period of 5 s; the queue keeps twice that
            AddSamples(manager, 39, i => 10 + i * 5);
            Assert.True(manager.Recalculate(out VideoQuality lowered));
            Assert.Equal(VideoQuality.Low, lowered);
        }

        [Theory]
        [InlineData(new[] { 1d, 3, 5, 7 }, 2)]
        [InlineData(new[] { 4d }, 0)]
        public void LinRegressGivesTheSlope(double[] values, double slope)
        {
            Assert.Equal(slope, VideoQualityManager.lin_regress(values.ToList()), 9);
        }

        [Theory]
        [InlineData(VideoQuality.VeryHigh, 1, VideoQuality.High, VideoQuality.VeryHigh)]
        [InlineData(VideoQuality.VeryHigh, 2, VideoQuality.Medium, VideoQuality.VeryHigh)]
        [InlineData(VideoQuality.VeryHigh, 5, VideoQuality.VeryLow, VideoQuality.VeryHigh)]
        [InlineData(VideoQuality.High, 2, VideoQuality.Low, VideoQuality.VeryHigh)]
        [InlineData(VideoQuality.Medium, 2, VideoQuality.VeryLow, VideoQuality.High)]
        [InlineData(VideoQuality.VeryLow, 1, VideoQuality.VeryLow, VideoQuality.Low)]
        [InlineData(VideoQuality.Automatic, 1, VideoQuality.Uninitialized, VideoQuality.Automatic)]
        public void HelperStepsThroughTheLevelsAndStopsAtTheEnds(VideoQuality quality, int steps, VideoQuality decreased, VideoQuality increased)
        {
            Assert.Equal(decreased, VideoQualityHelper.Decrease(quality, steps));
            Assert.Equal(increased, VideoQualityHelper.Increase(quality));
            Assert.InRange(VideoQualityHelper.GetRandomValue(quality), 0, 69);
        }

        [Theory]
        [InlineData(VideoQuality.High, true, 1536, 864, 2500000)]
        [InlineData(VideoQuality.Medium, true, 1152, 648, 1500000)]
        [InlineData(VideoQuality.Low, true, 768, 432, 750000)]
        [InlineData(VideoQuality.VeryLow, true, 384, 216, 400000)]
        [InlineData(VideoQuality.VeryHigh, false, 1920, 1080, 2500000)]
        public void CaptureTargetSizeAndBitrateFollowTheQuality(VideoQuality quality, bool highQuality, int width, int height, int bitrate)
        {
            CaptureConfig.SetSourceSize(1920, 1080);
            Assert.Equal((1920, 1080, 5500000), (CaptureConfig.TargetWidth, CaptureConfig.TargetHeight, CaptureConfig.Bitrate));

            CaptureConfig.EncodingVideoQuality = quality;
            CaptureConfig.HighQuality = highQuality;
            Assert.Equal((width, height, bitrate), (CaptureConfig.TargetWidth, CaptureConfig.TargetHeight, CaptureConfig.Bitrate));
            Assert.Equal(highQuality ? 1f : 2f, CaptureConfig.KeyFrameInterval);
        }

        [Theory]
        [InlineData(20000, 10000, 16382, 8192)]
        [InlineData(9000, 30000, 4914, 16382)]
        public void OversizedSourcesAreScaledUnderTheMaximumWithEvenSizes(int width, int height, int expectedWidth, int expectedHeight)
        {
            CaptureConfig.SetSourceSize(width, height);
            Assert.Equal((expectedWidth, expectedHeight), (CaptureConfig.SourceWidth, CaptureConfig.SourceHeight));
            Assert.Equal((expectedWidth, expectedHeight), (CaptureConfig.TargetWidth, CaptureConfig.TargetHeight));
        }

        [Theory]
        [InlineData(VideoQuality.VeryHigh, 120, 30, 5, 30)]
        [InlineData(VideoQuality.High, 96, 24, 5, 24)]
        [InlineData(VideoQuality.Medium, 80, 20, 4, 20)]
        [InlineData(VideoQuality.Low, 64, 16, 3, 16)]
        [InlineData(VideoQuality.VeryLow, 48, 12, 2, 12)]
        public void FrameRatesFollowTheQuality(VideoQuality quality, int ds60, int ds15, int maxFps, int captureFps)
        {
            CaptureConfig.GetFrameRates(quality, out int a, out int b, out int c, out int d);
            Assert.Equal((ds60, ds15, maxFps, captureFps), (a, b, c, d));
        }

        [Theory]
        [InlineData(3.0, 4)]
        [InlineData(0, 0)]
        public void MakeEvenRoundsOddSizesUp(double number, int expected)
        {
            Assert.Equal(expected, CaptureConfig.MakeEven(number));
        }
    }
}
