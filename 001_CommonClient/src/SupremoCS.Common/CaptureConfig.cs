using System;
using Common.Streaming;
using bl = a.bl;

namespace SupremoCS.Common
{
    public static class CaptureConfig
    {
        private const int DEFAULT_LIVE_MAX_ENCODING_FPS = 5;
        private const int VIDEO_DIMENSION_MAXIMUM = 16382;
        internal const bool DEFAULT_HIGH_QUALITY = true;
        internal const int DEFAULT_CAPTURE_FPS = 30;
        internal const int DEFAULT_LIVE_DS_60 = 120;
        internal const int DEFAULT_LIVE_DS_15 = 30;
        internal const VideoQuality DEFAULT_VIDEO_QUALITY = VideoQuality.VeryHigh;
        private static VideoQuality encodingVideoQuality;
        private static bool highQuality;
        public static VideoQuality EncodingVideoQuality
        {
            get => encodingVideoQuality;
            set
            {
                encodingVideoQuality = value;
                Update();
            }
        }
        public static bool HighQuality
        {
            get => highQuality;
            set
            {
                highQuality = value;
                Update();
            }
        }

        public static int SourceWidth;
        public static int SourceHeight;
        public static int LiveMaxEncodingFps = DEFAULT_LIVE_MAX_ENCODING_FPS;
        public static int CaptureFps = DEFAULT_CAPTURE_FPS;
        public static int TargetWidth
        {
            get => targetWidth;
            private set => targetWidth = value;
        }

        private static int targetWidth = SourceWidth;

        public static int TargetHeight
        {
            get => targetHeight;
            private set => targetHeight = value;
        }

        private static int targetHeight = SourceHeight;

        public static int LiveDs60 = DEFAULT_LIVE_DS_60;
        public static int LiveDs15 = DEFAULT_LIVE_DS_15;
        public static float KeyFrameInterval
        {
            get => keyFrameInterval;
            private set => keyFrameInterval = value;
        }

        private static float keyFrameInterval;
        public static int Bitrate
        {
            get => bitrate;
            private set => bitrate = value;
        }

        private static int bitrate;

        public static void SetSourceSize(int width, int height)
        {
            SourceWidth = width;
            SourceHeight = height;
            if (SourceWidth > VIDEO_DIMENSION_MAXIMUM ||
                SourceHeight > VIDEO_DIMENSION_MAXIMUM)
            {
                if (SourceWidth > SourceHeight)
                {
                    SourceHeight = MakeEven(SourceHeight * (float)VIDEO_DIMENSION_MAXIMUM / SourceWidth);
                    SourceWidth = VIDEO_DIMENSION_MAXIMUM;
                }
                else
                {
                    SourceWidth = MakeEven(SourceWidth * (float)VIDEO_DIMENSION_MAXIMUM / SourceHeight);
                    SourceHeight = VIDEO_DIMENSION_MAXIMUM;
                }
            }

            HighQuality = true;
            EncodingVideoQuality = VideoQuality.VeryHigh;
            Update();
        }
        public static void GetFrameRates(VideoQuality quality, out int live_ds_60, out int live_ds_15, out int live_max_enc_fps, out int capture_fps)
        {
            switch (quality)
            {
                case VideoQuality.High:
                    {
                        live_ds_15 = 24;
                        live_max_enc_fps = 5;
                        capture_fps = 24;
                        break;
                    }
                case VideoQuality.Medium:
                    {
                        live_ds_15 = 20;
                        live_max_enc_fps = 4;
                        capture_fps = 20;
                        break;
                    }
                case VideoQuality.Low:
                    {
                        live_ds_15 = 16;
                        live_max_enc_fps = 3;
                        capture_fps = 16;
                        break;
                    }
                case VideoQuality.VeryLow:
                    {
                        live_ds_15 = 12;
                        live_max_enc_fps = 2;
                        capture_fps = 12;
                        break;
                    }
                default:
                    {
                        live_ds_15 = DEFAULT_LIVE_DS_15;
                        live_max_enc_fps = DEFAULT_LIVE_MAX_ENCODING_FPS;
                        capture_fps = DEFAULT_CAPTURE_FPS;
                        break;
                    }
            }
            live_ds_60 = capture_fps * 4;
        }

        public static void Update()
        {
            GetFrameRates(EncodingVideoQuality, out LiveDs60, out LiveDs15, out LiveMaxEncodingFps, out CaptureFps);

            TargetWidth = MakeEven(SourceWidth * Math.Sqrt((short)EncodingVideoQuality) / 10d);
            TargetHeight = MakeEven(SourceHeight * Math.Sqrt((short)EncodingVideoQuality) / 10d);
            int pixels = TargetWidth * TargetHeight;
            if (pixels >= 3840 * 2160)
                Bitrate = (HighQuality ? 8000 : 5500) * 1000;
            else if (pixels >= 1920 * 1080)
                Bitrate = (HighQuality ? 5500 : 2500) * 1000;
            else if (pixels >= 1280 * 720)
                Bitrate = (HighQuality ? 2500 : 1500) * 1000;
            else if (pixels >= 960 * 540)
                Bitrate = (HighQuality ? 1500 : 1100) * 1000;
            else if (pixels >= 854 * 480)
                Bitrate = (HighQuality ? 1100 : 750) * 1000;
            else if (pixels >= 640 * 360)
                Bitrate = (HighQuality ? 750 : 400) * 1000;
            else
                Bitrate = 400 * 1000;

            KeyFrameInterval = HighQuality ? 1 : 2;
        }
        public static int MakeEven(double number)
        {
            int roundedNumber = (int)number;
            if (roundedNumber % 2 != 0)
            {
                roundedNumber++;
            }
            return roundedNumber;
        }

        internal static string Describe()
        {
            return string.Format(bl.녳뇌(), TargetWidth, TargetHeight, LiveDs60, LiveDs15, LiveMaxEncodingFps, CaptureFps, Bitrate);
        }
    }
}
