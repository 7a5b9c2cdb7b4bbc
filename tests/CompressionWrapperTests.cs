/*
 * Checks CompressionWrapper's FastLZ decoding of a hand-built block, its maxOut cap and round
 * trip, and the LZMA header layout, round trip and failure on a too-small buffer.
 */
using Xunit;
using static Compression.CompressionWrapper;

namespace Compression.Tests
{
    public class CompressionWrapperTests
    {
        [Fact]
        public void FastLZDecodesWithinMaxOut()
        {
            var sourceData = "abcabcabc"u8.ToArray();
            // Control 2 is a 3-byte literal run "abc"; control 128 copies 6 bytes from 3 back,
            // overlapping itself, so 9 bytes decode.
            var block = new byte[] { 2, 97, 98, 99, 128, 2 };
            var outData = new byte[16];
            var outLen = 0u;
            DataDecompressFastLZ(block, outData, ref outLen);
            Assert.Equal(sourceData, outData[..(int)outLen]);
            // A cap of 8 is below those 9 bytes, so outLen is expected to be reset to 0.
            DataDecompressFastLZ(block, outData, ref outLen, 8);
            Assert.Equal(0u, outLen);
            DataCompressFastLZ(sourceData, outData, ref outLen);
            DataDecompressFastLZ(outData[..(int)outLen], outData, ref outLen);
            Assert.Equal(sourceData, outData[..(int)outLen]);
        }

        [Fact]
        public void LZMAWritesAloneLayout()
        {
            var sourceData = "LZMA text."u8.ToArray();
            var outData = new byte[64];
            var outLen = 0u;
            DataCompressLZMA(sourceData, outData, ref outLen, 4096);
            // Bytes 1 to 4 are 4096 in little-endian order, and bytes 5 and 6 begin the 10-byte
            // source length.
            Assert.Equal(new byte[] { 93, 0, 16, 0, 0, 10, 0 }, outData[..7]);
            Assert.True(DataDecompressLZMA(outData[..(int)outLen], out var restored, ref outLen));
            Assert.Equal(sourceData, restored);
            // Eight bytes are too few for the compressed output, so false is expected.
            Assert.False(DataCompressLZMA(sourceData, new byte[8], ref outLen, 4096));
        }
    }
}
