// Stand-in for NAudio's Mp3FileReader, which lives in NAudio's Windows part and decodes through
// Windows' ACM codec: this one hands decoding to the NLayer package, as IEEE float samples.
using NLayer;

namespace NAudio.Wave
{
    /// <summary>
    /// Reads an mp3 file as a wave stream.
    /// </summary>
    public class Mp3FileReader : WaveStream
    {
        private readonly MpegFile mpegFile;
        private readonly WaveFormat waveFormat;

        public Mp3FileReader(string mp3FileName)
        {
            mpegFile = new MpegFile(mp3FileName);
            waveFormat = WaveFormat.CreateIeeeFloatWaveFormat(mpegFile.SampleRate, mpegFile.Channels);
        }

        public override WaveFormat WaveFormat
        {
            get { return waveFormat; }
        }

        public override long Length
        {
            get { return mpegFile.Length; }
        }

        public override long Position
        {
            get { return mpegFile.Position; }
            set { mpegFile.Position = value; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return mpegFile.ReadSamples(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mpegFile.Dispose(); // Closes the file.
            }
            base.Dispose(disposing);
        }
    }
}
