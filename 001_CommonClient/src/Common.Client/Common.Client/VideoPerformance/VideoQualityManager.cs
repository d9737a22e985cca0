using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Common.Models;
using Common.Streaming;
using SupremoCS.Common;

namespace Common.Client.VideoPerformance
{
    public class VideoQualityManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const int QUALITY_VERY_HIGH_THRESHOLD = 50;
        private const int QUALITY_MULTI_LEVEL_THRESHOLD = 5;
        private const int QUALITY_RECHECK_PERIOD = 0x05; // In Seconds
        private const int DEGRADING_WATCH_PERIOD = 900; // In Seconds
        public bool IvcEnabled = false;
        //
        // Summary:
        //     The VideoQuality that is in medium
        public VideoQuality CurrentVideoQuality
        {
            get
            {
                lock (_currentQualitySyncRoot)
                {
                    return _currentEffectiveVideoQuality;
                }
            }
        }

        private int _rttThreshold = QUALITY_VERY_HIGH_THRESHOLD;
        private readonly ConcurrentQueue<double> _lastRoundTripTimes = new ConcurrentQueue<double>();
        private DateTime _lastEvictTime = DateTime.MinValue;
        private readonly ConcurrentDictionary<DateTime, VideoQuality> _qualityDegradingWatch = new ConcurrentDictionary<DateTime, VideoQuality>();

        private readonly object _currentQualitySyncRoot = new object();
        private VideoQuality _currentEffectiveVideoQuality = VideoQuality.Uninitialized;

        public VideoQualityManager()
        {
            UpdateQuality(ClientConfig.VideoQuality, false);
        }
        public double GetAverageRoundTripTimes()
        {
            if (!_lastRoundTripTimes.IsEmpty)
            {
                return _lastRoundTripTimes.Average();
            }

            return 0;
        }

        /// <summary>ProcessFrame a RTT value for recalculation degrading</summary>
        /// <param name="sentTime">the time eray when the frame is sent</param>
        public void CalculateRoundTripTime(DateTime sentTime)
        {
            if (IvcEnabled)
            {
                return;
            }

            TimeSpan ts = NetworkTime.UtcNow - sentTime;
            if (ts.TotalMilliseconds < 0)
            {
                return;
            }
            if (_lastRoundTripTimes.Count >= _rttThreshold)
            {
                double discardValue;
                _lastRoundTripTimes.TryDequeue(out discardValue);
            }

            _lastRoundTripTimes.Enqueue(ts.TotalMilliseconds);
        }

        /// <summary>
        /// Set video quality from outside
        /// </summary>
        /// <param name="quality">new video quality</param>
        /// <param name="saveUserPreference">set this to true if save this video quality as user preference</param>
        public void UpdateQuality(VideoQuality quality, bool saveUserPreference = true)
        {
            if (saveUserPreference)
            {
                ClientConfig.VideoQuality = quality;
            }

            lock (_currentQualitySyncRoot)
            {
                if (_currentEffectiveVideoQuality != quality)
                {
                    _currentEffectiveVideoQuality = quality;
                    if (VideoQuality.Automatic.Equals(quality))
                    {
                        _currentEffectiveVideoQuality = VideoQuality.VeryHigh;
                    }
                }
            }
        }

        /// <summary>
        /// Recalculates video quality and updates when necessary
        /// </summary>
        /// <param name="expectedQuality">quality is restored to if RTTs are stable</param>
        /// <returns>true if qualityHasChanged</returns>
        public bool Recalculate(out VideoQuality expectedQuality)
        {
            expectedQuality = _currentEffectiveVideoQuality;
            if (!VideoQuality.Automatic.Equals(ClientConfig.VideoQuality) || _lastRoundTripTimes.Count < _rttThreshold - 1)
            {
                return false;
            }

            bool isLongTimePassed = DateTime.UtcNow - _lastEvictTime > TimeSpan.FromSeconds(QUALITY_MULTI_LEVEL_THRESHOLD),
                isQualityReCheckingTime = DateTime.UtcNow - _lastEvictTime > TimeSpan.FromSeconds(QUALITY_RECHECK_PERIOD);

            List<double> localRttList = new List<double>(_lastRoundTripTimes);
            var avg = localRttList.Count == 0 ? 0 : localRttList.Average();
            double stDev = Math.Sqrt(localRttList.Sum(d => Math.Pow(d - avg, 2)) / localRttList.Count);
            double delta = lin_regress(localRttList);
            var rttHigh = stDev > QUALITY_VERY_HIGH_THRESHOLD;
            DateTime now = DateTime.UtcNow;

            if (isLongTimePassed && rttHigh) //exert big decrease
            {
                if (delta < 0)
                    return false;
                expectedQuality = VideoQualityHelper.Decrease(_currentEffectiveVideoQuality,
                    (int)(stDev / QUALITY_VERY_HIGH_THRESHOLD));
                if (expectedQuality == _currentEffectiveVideoQuality)
                {
                    return false;
                }
                _qualityDegradingWatch.TryAdd(now, _currentEffectiveVideoQuality);

                Log.Debug($"I-VC working: changing from {_currentEffectiveVideoQuality} to {expectedQuality} as avgStdDev ({stDev}) is higher than {QUALITY_VERY_HIGH_THRESHOLD} Threashold");
                lock (_currentQualitySyncRoot)
                {
                    _currentEffectiveVideoQuality = expectedQuality;
                }
                _lastEvictTime = now;
                return true;
            }

            if (isQualityReCheckingTime) //slow down recovery
            {
                expectedQuality = VideoQualityHelper.Increase(_currentEffectiveVideoQuality);

                if (expectedQuality == _currentEffectiveVideoQuality)
                {
                    return false;
                }

                if (!DegradingWatchAllowsImprovingQuality(expectedQuality))
                {
                    return false;
                }
                Log.Debug($"I-VC working: changing from {_currentEffectiveVideoQuality} to {expectedQuality} as avgStdDev ({stDev}) is lower than {QUALITY_VERY_HIGH_THRESHOLD} Threashold");
                lock (_currentQualitySyncRoot)
                {
                    _currentEffectiveVideoQuality = expectedQuality;
                }
                _lastEvictTime = now;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calculate slope of a linear regression line using least square method
        /// </summary>
        /// <param name="rtts"></param>
        /// <returns>slope of best fit line</returns>
        public static double lin_regress(List<double> rtts)
        {
            int n = rtts.Count;
            if (n < 2) return 0;
            double sumX = 0, sumY = 0, sumXy = 0, sumX2 = 0;
            for (int i = 0; i < n; i++)
            {
                sumX += i;
                sumY += rtts[i];
                sumXy += i * rtts[i];
                sumX2 += i * i;
            }

            double numerator = n * sumXy - sumX * sumY,
                denominator = n * sumX2 - sumX * sumX;
            return denominator == 0 ? 0 : numerator / denominator;
        }


        /// <summary>
        /// Load the check threshold for the current quality then clear all waiting values from the queue
        /// </summary>
        public void NewConnectionDispatcher()
        {
            IvcEnabled = false;
            StabilityCalculator.ComputeDegradingStepFromMeasureRtt(_currentEffectiveVideoQuality, out _, out _, out _, out int checkThreshold);
            _rttThreshold = checkThreshold * 2;

            double dequeued;
            while (_lastRoundTripTimes.TryDequeue(out dequeued))
                ;
        }

        private void RemoveExpiredDegradingWatchKeys()
        {
            DateTime threshold = DateTime.UtcNow;
            IEnumerable<DateTime> expiredWatchKeys = _qualityDegradingWatch.Keys.Where(t => t.AddSeconds(DEGRADING_WATCH_PERIOD) < threshold);

            expiredWatchKeys.ToList().ForEach(x =>
            {
                VideoQuality dQuality;
                _qualityDegradingWatch.TryRemove(x, out dQuality);
            });
        }

        /// <summary>
        /// Called by Recalculate, remove all keys set by Recalculate before {@link qualityDegradingWatchPeriod}
        /// and return false if remaining keys >= {@link MAXIMUM_DEGRADING_EVENT}
        /// </summary>
        /// <param name="expectedQuality">degraded new quality based on RTT</param>
        /// <returns>if degraded new quality == expectedQuality and the remaining Degrading Event <= MAXIMUM_DEGRADING_EVENT </returns>
        private bool DegradingWatchAllowsImprovingQuality(VideoQuality expectedQuality)
        {
            RemoveExpiredDegradingWatchKeys();

            const int MAXIMUM_DEGRADING_EVENT = 2;
            if (_qualityDegradingWatch.Count(x => x.Value == expectedQuality) >= MAXIMUM_DEGRADING_EVENT)
            {
                return false;
            }

            return true;
        }
    }
}
