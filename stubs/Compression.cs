// Stand-in for the native assembly Common.Communication.Compression.
using System;
using System.IO;
using System.Linq;
using SharpCompress.Compressors.LZMA;

namespace Pritatro.Common.Communication.Compression
{
    public static class FastLZWrapper
    {
        public static void DataCompress(byte[] sourceData, byte[] outData, ref uint outLen)
        {
            var block = sourceData.Chunk(32).SelectMany(run => run.Prepend((byte)(run.Length - 1))).ToArray();
            block.CopyTo(outData, 0);
            outLen = (uint)block.Length;
        }

        public static void DataDecompress(byte[] sourceData, byte[] outData, ref uint outLen, int maxOut = int.MaxValue)
        {
            outLen = 0;
            for (var sourceIndex = 0; sourceIndex < sourceData.Length;)
            {
                var control = sourceData[sourceIndex++];
                var length = control < 32 ? control + 1 : (control >> 5) + 2;
                length += control >= 224 ? sourceData[sourceIndex++] : 0;
                var reference = control < 32 ? 0 : (int)outLen - ((control & 31) << 8) - sourceData[sourceIndex++] - 1;
                if (reference < 0 || outLen + length > Math.Min(maxOut, outData.Length))
                {
                    outLen = 0;
                    return;
                }
                while (length-- > 0)
                {
                    outData[outLen++] = control < 32 ? sourceData[sourceIndex++] : outData[reference++];
                }
            }
        }
    }

    public static class LZMAWrapper
    {
        public static bool DataCompress(byte[] sourceData, byte[] outData, ref uint outLen, int dictSize)
        {
            var output = new MemoryStream();
            using (var encoder = new LzmaStream(new LzmaEncoderProperties(false, dictSize), false, output))
            {
                output.Write(encoder.Properties);
                output.Write(BitConverter.GetBytes((long)sourceData.Length));
                encoder.Write(sourceData);
            }
            if (output.Length > outData.Length)
            {
                return false;
            }
            output.ToArray().CopyTo(outData, 0);
            outLen = (uint)output.Length;
            return true;
        }

        public static bool DataDecompress(byte[] sourceData, out byte[] outData, ref uint outLen)
        {
            outData = new byte[BitConverter.ToInt64(sourceData, 5)];
            using var decoder = new LzmaStream(sourceData[..5], new MemoryStream(sourceData[13..]), sourceData.Length - 13, outData.Length);
            outLen = (uint)decoder.ReadAtLeast(outData, outData.Length, false);
            return outLen == outData.Length;
        }
    }
}
