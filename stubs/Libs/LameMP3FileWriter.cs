// Stands in for NAudio.Lame's MP3 writer: encodes 16-bit PCM to MP3 through the system LAME library (libmp3lame).
using System;
using System.IO;
using System.Runtime.InteropServices;
using NAudio.Wave;

namespace NAudio.Lame
{
    // A write-only stream: 16-bit PCM written to it (mono or interleaved stereo, as the format
    // says) is encoded to constant-bitrate MP3 into the output stream. Disposing writes the last
    // frames; the output stream is left open.
    public class LameMP3FileWriter : Stream
    {
        private const string Lib = "libmp3lame.so.0";
        private const int LameModeMono = 3;

        [DllImport(Lib)] private static extern IntPtr lame_init();
        [DllImport(Lib)] private static extern int lame_set_in_samplerate(IntPtr gfp, int rate);
        [DllImport(Lib)] private static extern int lame_set_num_channels(IntPtr gfp, int channels);
        [DllImport(Lib)] private static extern int lame_set_brate(IntPtr gfp, int kbps);
        [DllImport(Lib)] private static extern int lame_set_mode(IntPtr gfp, int mode);
        [DllImport(Lib)] private static extern int lame_init_params(IntPtr gfp);
        [DllImport(Lib)] private static extern unsafe int lame_encode_buffer(IntPtr gfp, short* left, short* right, int samples, byte* mp3buf, int mp3bufSize);
        [DllImport(Lib)] private static extern unsafe int lame_encode_buffer_interleaved(IntPtr gfp, short* pcm, int samplesPerChannel, byte* mp3buf, int mp3bufSize);
        [DllImport(Lib)] private static extern unsafe int lame_encode_flush(IntPtr gfp, byte* mp3buf, int size);
        [DllImport(Lib)] private static extern int lame_close(IntPtr gfp);

        private readonly Stream output;
        private readonly int channels;
        private IntPtr gfp;
        // Bytes of an incomplete sample frame left over from the previous Write.
        private readonly byte[] pending;
        private int pendingCount;
        private byte[] mp3Buffer = new byte[8192];

        public LameMP3FileWriter(Stream outStream, WaveFormat format, int bitRate)
        {
            if (outStream == null) {
                throw new ArgumentNullException("outStream");
            }
            // Only 16-bit PCM in one or two channels is accepted here, whereas NAudio.Lame's
            // writer also takes 32-bit IEEE float input.
            if (format.Encoding != WaveFormatEncoding.Pcm || format.BitsPerSample != 16 || format.Channels < 1 || format.Channels > 2) {
                throw new ArgumentException("Only 16-bit PCM, mono or stereo, can be encoded.", "format");
            }
            output = outStream;
            channels = format.Channels;
            pending = new byte[2 * channels];

            gfp = lame_init();
            if (gfp == IntPtr.Zero) {
                throw new InvalidOperationException("LAME could not be initialised.");
            }
            lame_set_in_samplerate(gfp, format.SampleRate);
            lame_set_num_channels(gfp, channels);
            lame_set_brate(gfp, bitRate);
            if (channels == 1) {
                lame_set_mode(gfp, LameModeMono);
            }
            if (lame_init_params(gfp) < 0) {
                lame_close(gfp);
                gfp = IntPtr.Zero;
                throw new ArgumentException("LAME refused the format or bit rate.");
            }
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return gfp != IntPtr.Zero; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }

        public override void Flush()
        {
            output.Flush();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (gfp == IntPtr.Zero) {
                throw new ObjectDisposedException(GetType().Name);
            }
            int frameBytes = 2 * channels;
            // Complete a sample frame split over two writes.
            while (pendingCount > 0 && count > 0) {
                pending[pendingCount++] = buffer[offset++];
                count--;
                if (pendingCount == frameBytes) {
                    Encode(pending, 0, 1);
                    pendingCount = 0;
                }
            }
            int frames = count / frameBytes;
            if (frames > 0) {
                Encode(buffer, offset, frames);
            }
            int rest = count - frames * frameBytes;
            Array.Copy(buffer, offset + frames * frameBytes, pending, 0, rest);
            pendingCount = rest;
        }

        // Encodes whole sample frames (one 16-bit sample per channel each) from little-endian bytes.
        private unsafe void Encode(byte[] data, int offset, int frames)
        {
            // Worst case of LAME's output for a buffer: 1.25 * samples + 7200 bytes.
            int need = frames + frames / 4 + 7200;
            if (mp3Buffer.Length < need) {
                mp3Buffer = new byte[need];
            }
            int written;
            fixed (byte* src = &data[offset])
            fixed (byte* dst = mp3Buffer) {
                short* pcm = (short*)src;
                if (channels == 1) {
                    written = lame_encode_buffer(gfp, pcm, pcm, frames, dst, mp3Buffer.Length);
                }
                else {
                    written = lame_encode_buffer_interleaved(gfp, pcm, frames, dst, mp3Buffer.Length);
                }
            }
            if (written < 0) {
                throw new IOException("LAME encoding failed (" + written + ").");
            }
            output.Write(mp3Buffer, 0, written);
        }

        protected override unsafe void Dispose(bool disposing)
        {
            if (gfp != IntPtr.Zero) {
                try {
                    if (disposing) {
                        int written;
                        fixed (byte* dst = mp3Buffer) {
                            written = lame_encode_flush(gfp, dst, mp3Buffer.Length);
                        }
                        if (written > 0) {
                            output.Write(mp3Buffer, 0, written);
                        }
                    }
                }
                finally {
                    lame_close(gfp);
                    gfp = IntPtr.Zero;
                }
            }
            base.Dispose(disposing);
        }
    }
}
