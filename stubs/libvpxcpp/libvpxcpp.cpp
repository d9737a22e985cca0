// Replacement for the maker's native library libvpxcpp (libvpxcpp.dylib), which cannot be had: the exports
// that Common.Client.Mac's VpxNative calls, over Debian's libvpx (VP8) and libwebm (mkvmuxer).
//
// Pixels: the encoder takes 32-bit B,G,R,A rows packed at width * 4 bytes (what Mac screen images hold; the
// callers swap red and blue of RGBA images before encoding); the decoder gives R,G,B,X rows packed at
// width * 4 bytes (what MacVideoDecoder wraps as a NoneSkipLast image). The decoded buffer belongs to the
// decoder and stays valid until its next DecoderDecode or DecoderDestroy.
// Timestamps: EncoderEncode hands each packet to the callback with the caller's timestamp of its frame;
// WebMWriterAddFrame takes nanoseconds.
#include <cstdint>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <new>
#include <vpx/vp8cx.h>
#include <vpx/vp8dx.h>
#include <vpx/vpx_decoder.h>
#include <vpx/vpx_encoder.h>

// Debian's libwebm-dev ships libwebm.so with mkvmuxer's exports but without mkvmuxer's headers: these are
// the few exported members used here. Objects are made by libwebm's own constructors in room that is at
// least as large as libwebm's classes (MkvWriter 24 bytes, Segment about 2.6 KB on 64-bit).
namespace mkvmuxer {
class IMkvWriter;

class MkvWriter {
public:
    MkvWriter();
    ~MkvWriter();
    bool Open(const char* filename);
    void Close();
private:
    alignas(16) unsigned char room_[256];
};

class Segment {
public:
    Segment();
    ~Segment();
    bool Init(IMkvWriter* writer);
    uint64_t AddVideoTrack(int32_t width, int32_t height, int32_t number);
    bool AddFrame(const uint8_t* data, uint64_t length, uint64_t track_number, uint64_t timestamp_ns, bool is_key);
    bool Finalize();
private:
    alignas(16) unsigned char room_[16384];
};
}

#define EXPORT extern "C" __attribute__((visibility("default")))

typedef void (*EncodedFrameCallback)(const uint8_t* data, int32_t length, int32_t keyFrame, int64_t timestamp, int32_t lastPartition);

static inline uint8_t Clip(int value)
{
    return (uint8_t)(value < 0 ? 0 : value > 255 ? 255 : value);
}

// ---- decoder ----

struct Decoder {
    vpx_codec_ctx_t codec;
    vpx_codec_iter_t iterator;
    uint8_t* pixels;
    size_t capacity;
};

EXPORT void* DecoderCreate()
{
    Decoder* decoder = (Decoder*)calloc(1, sizeof(Decoder));
    if (decoder == nullptr)
        return nullptr;
    if (vpx_codec_dec_init(&decoder->codec, vpx_codec_vp8_dx(), nullptr, 0) != VPX_CODEC_OK) {
        free(decoder);
        return nullptr;
    }
    return decoder;
}

// Decodes one VP8 packet; its frames are then read with DecoderDecodeNext.
EXPORT int32_t DecoderDecode(void* handle, const uint8_t* data, int32_t length)
{
    Decoder* decoder = (Decoder*)handle;
    if (decoder == nullptr || data == nullptr || length <= 0)
        return 0;
    decoder->iterator = nullptr;
    return vpx_codec_decode(&decoder->codec, data, (unsigned int)length, nullptr, 0) == VPX_CODEC_OK;
}

// The next decoded frame as R,G,B,X pixels (width * height * 4 bytes), or null when there is none.
EXPORT uint8_t* DecoderDecodeNext(void* handle, int32_t* width, int32_t* height)
{
    Decoder* decoder = (Decoder*)handle;
    *width = 0;
    *height = 0;
    if (decoder == nullptr)
        return nullptr;
    vpx_image_t* image = vpx_codec_get_frame(&decoder->codec, &decoder->iterator);
    if (image == nullptr)
        return nullptr;

    int w = (int)image->d_w, h = (int)image->d_h;
    size_t size = (size_t)w * h * 4;
    if (decoder->capacity < size) {
        uint8_t* pixels = (uint8_t*)realloc(decoder->pixels, size);
        if (pixels == nullptr)
            return nullptr;
        decoder->pixels = pixels;
        decoder->capacity = size;
    }

    // BT.601 studio range YUV 4:2:0 to RGB
    for (int y = 0; y < h; y++) {
        const uint8_t* yRow = image->planes[VPX_PLANE_Y] + y * image->stride[VPX_PLANE_Y];
        const uint8_t* uRow = image->planes[VPX_PLANE_U] + (y >> image->y_chroma_shift) * image->stride[VPX_PLANE_U];
        const uint8_t* vRow = image->planes[VPX_PLANE_V] + (y >> image->y_chroma_shift) * image->stride[VPX_PLANE_V];
        uint8_t* out = decoder->pixels + (size_t)y * w * 4;
        for (int x = 0; x < w; x++) {
            int c = 298 * (yRow[x] - 16);
            int d = uRow[x >> image->x_chroma_shift] - 128;
            int e = vRow[x >> image->x_chroma_shift] - 128;
            out[0] = Clip((c + 409 * e + 128) >> 8);
            out[1] = Clip((c - 100 * d - 208 * e + 128) >> 8);
            out[2] = Clip((c + 516 * d + 128) >> 8);
            out[3] = 255;
            out += 4;
        }
    }

    *width = w;
    *height = h;
    return decoder->pixels;
}

EXPORT void DecoderDestroy(void* handle)
{
    Decoder* decoder = (Decoder*)handle;
    if (decoder == nullptr)
        return;
    vpx_codec_destroy(&decoder->codec);
    free(decoder->pixels);
    free(decoder);
}

// ---- encoder ----

enum { TimestampSlots = 64 };

struct Encoder {
    vpx_codec_ctx_t codec;
    vpx_codec_enc_cfg_t config;
    vpx_image_t* image;
    EncodedFrameCallback callback;
    int64_t frameIndex;
    int64_t timestamps[TimestampSlots]; // caller's timestamp of each frame, by frame index
};

static bool EncoderOpen(Encoder* encoder, int width, int height)
{
    encoder->config.g_w = (unsigned int)width;
    encoder->config.g_h = (unsigned int)height;
    if (vpx_codec_enc_init(&encoder->codec, vpx_codec_vp8_cx(), &encoder->config, 0) != VPX_CODEC_OK)
        return false;
    vpx_codec_control(&encoder->codec, VP8E_SET_CPUUSED, 8);
    encoder->image = vpx_img_alloc(nullptr, VPX_IMG_FMT_I420, (unsigned int)width, (unsigned int)height, 16);
    if (encoder->image == nullptr) {
        vpx_codec_destroy(&encoder->codec);
        return false;
    }
    return true;
}

static void EncoderClose(Encoder* encoder)
{
    vpx_codec_destroy(&encoder->codec);
    vpx_img_free(encoder->image);
    encoder->image = nullptr;
}

// bitrate in bits per second
EXPORT void* EncoderCreate(int32_t width, int32_t height, int32_t bitrate, int32_t frameRate, EncodedFrameCallback callback)
{
    if (width <= 0 || height <= 0 || frameRate <= 0)
        return nullptr;
    Encoder* encoder = (Encoder*)calloc(1, sizeof(Encoder));
    if (encoder == nullptr)
        return nullptr;
    if (vpx_codec_enc_config_default(vpx_codec_vp8_cx(), &encoder->config, 0) != VPX_CODEC_OK) {
        free(encoder);
        return nullptr;
    }
    encoder->config.g_timebase.num = 1;
    encoder->config.g_timebase.den = frameRate;
    encoder->config.rc_target_bitrate = bitrate > 1000 ? (unsigned int)(bitrate / 1000) : 1;
    encoder->config.rc_end_usage = VPX_CBR;
    encoder->config.g_lag_in_frames = 0;
    encoder->config.g_error_resilient = VPX_ERROR_RESILIENT_DEFAULT;
    encoder->callback = callback;
    if (!EncoderOpen(encoder, width, height)) {
        free(encoder);
        return nullptr;
    }
    return encoder;
}

static int EncoderDrain(Encoder* encoder)
{
    int packets = 0;
    vpx_codec_iter_t iterator = nullptr;
    const vpx_codec_cx_pkt_t* packet;
    while ((packet = vpx_codec_get_cx_data(&encoder->codec, &iterator)) != nullptr) {
        if (packet->kind != VPX_CODEC_CX_FRAME_PKT)
            continue;
        int64_t timestamp = encoder->timestamps[packet->data.frame.pts % TimestampSlots];
        if (encoder->callback != nullptr)
            encoder->callback((const uint8_t*)packet->data.frame.buf, (int32_t)packet->data.frame.sz,
                (packet->data.frame.flags & VPX_FRAME_IS_KEY) != 0, timestamp,
                (packet->data.frame.flags & VPX_FRAME_IS_FRAGMENT) == 0);
        packets++;
    }
    return packets;
}

// Encodes one frame of B,G,R,A rows packed at width * 4 bytes; each packet goes to the callback. Returns the
// number of packets handed to the callback, or -1 on error. A frame of another size restarts the encoder.
EXPORT int32_t EncoderEncode(void* handle, const uint8_t* frame, int32_t width, int32_t height, int64_t timestamp,
    int32_t forceKeyFrame, int32_t flush, int32_t deadline)
{
    Encoder* encoder = (Encoder*)handle;
    if (encoder == nullptr || frame == nullptr || width <= 0 || height <= 0)
        return -1;
    if ((unsigned int)width != encoder->config.g_w || (unsigned int)height != encoder->config.g_h) {
        EncoderClose(encoder);
        if (!EncoderOpen(encoder, width, height))
            return -1;
    }

    // BGRA to BT.601 studio range YUV 4:2:0, chroma averaged over each 2x2 block
    vpx_image_t* image = encoder->image;
    for (int y = 0; y < height; y++) {
        const uint8_t* in = frame + (size_t)y * width * 4;
        uint8_t* yRow = image->planes[VPX_PLANE_Y] + y * image->stride[VPX_PLANE_Y];
        for (int x = 0; x < width; x++, in += 4)
            yRow[x] = (uint8_t)(((66 * in[2] + 129 * in[1] + 25 * in[0] + 128) >> 8) + 16);
    }
    for (int y = 0; y < (height + 1) / 2; y++) {
        uint8_t* uRow = image->planes[VPX_PLANE_U] + y * image->stride[VPX_PLANE_U];
        uint8_t* vRow = image->planes[VPX_PLANE_V] + y * image->stride[VPX_PLANE_V];
        for (int x = 0; x < (width + 1) / 2; x++) {
            int r = 0, g = 0, b = 0, n = 0;
            for (int dy = 0; dy < 2 && 2 * y + dy < height; dy++)
                for (int dx = 0; dx < 2 && 2 * x + dx < width; dx++) {
                    const uint8_t* p = frame + ((size_t)(2 * y + dy) * width + 2 * x + dx) * 4;
                    b += p[0]; g += p[1]; r += p[2]; n++;
                }
            r /= n; g /= n; b /= n;
            uRow[x] = (uint8_t)(((-38 * r - 74 * g + 112 * b + 128) >> 8) + 128);
            vRow[x] = (uint8_t)(((112 * r - 94 * g - 18 * b + 128) >> 8) + 128);
        }
    }

    int64_t pts = encoder->frameIndex++;
    encoder->timestamps[pts % TimestampSlots] = timestamp;
    if (vpx_codec_encode(&encoder->codec, image, pts, 1, forceKeyFrame ? VPX_EFLAG_FORCE_KF : 0, (unsigned long)deadline) != VPX_CODEC_OK)
        return -1;
    int packets = EncoderDrain(encoder);

    if (flush) {
        int flushed;
        do {
            if (vpx_codec_encode(&encoder->codec, nullptr, -1, 1, 0, (unsigned long)deadline) != VPX_CODEC_OK)
                return -1;
            flushed = EncoderDrain(encoder);
            packets += flushed;
        } while (flushed > 0);
    }
    return packets;
}

EXPORT void EncoderDestroy(void* handle)
{
    Encoder* encoder = (Encoder*)handle;
    if (encoder == nullptr)
        return;
    EncoderClose(encoder);
    free(encoder);
}

// ---- WebM writer ----

struct WebMWriter {
    mkvmuxer::MkvWriter* file;
    mkvmuxer::Segment* segment;
    uint64_t track;
};

// Opens a WebM file with one VP8 video track. The blocks carry their own timestamps: the frame rate is not
// written (mkvmuxer's setter for it is inline in the headers Debian lacks).
EXPORT void* WebMWriterCreate(const char* path, int32_t width, int32_t height, int32_t frameRateNumerator, int32_t frameRateDenominator)
{
    (void)frameRateNumerator;
    (void)frameRateDenominator;
    if (path == nullptr || width <= 0 || height <= 0)
        return nullptr;
    WebMWriter* writer = new (std::nothrow) WebMWriter();
    if (writer == nullptr)
        return nullptr;
    writer->file = new mkvmuxer::MkvWriter();
    if (!writer->file->Open(path)) {
        delete writer->file;
        delete writer;
        return nullptr;
    }
    writer->segment = new mkvmuxer::Segment();
    // MkvWriter's first base is IMkvWriter: same address
    if (!writer->segment->Init(reinterpret_cast<mkvmuxer::IMkvWriter*>(writer->file))
        || (writer->track = writer->segment->AddVideoTrack(width, height, 0)) == 0) {
        delete writer->segment;
        writer->file->Close();
        delete writer->file;
        delete writer;
        return nullptr;
    }
    return writer;
}

// Adds one VP8 packet as a block of the video track; timestamp in nanoseconds.
EXPORT void WebMWriterAddFrame(void* handle, const uint8_t* data, int32_t length, int32_t keyFrame, int64_t timestamp)
{
    WebMWriter* writer = (WebMWriter*)handle;
    if (writer == nullptr || data == nullptr || length <= 0 || timestamp < 0)
        return;
    if (!writer->segment->AddFrame(data, (uint64_t)length, writer->track, (uint64_t)timestamp, keyFrame != 0))
        fprintf(stderr, "libvpxcpp: WebM writer refused a frame at %lld ns\n", (long long)timestamp);
}

// Writes the segment's sizes, duration and cues, and closes the file.
EXPORT void WebMWriterDestroy(void* handle)
{
    WebMWriter* writer = (WebMWriter*)handle;
    if (writer == nullptr)
        return;
    writer->segment->Finalize();
    delete writer->segment;
    writer->file->Close();
    delete writer->file;
    delete writer;
}
