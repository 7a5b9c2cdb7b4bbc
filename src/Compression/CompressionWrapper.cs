/*
 * Exposes static FastLZ and LZMA compress and decompress calls that pass their arguments straight
 * to FastLZWrapper and LZMAWrapper. A static constructor first sets up lookups in a "32Bit" or
 * "64Bit" subfolder beside the executing assembly, chosen by process bitness. It hooks assembly
 * resolution to that folder and puts the folder at the front of the process PATH.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Pritatro.Common.Communication.Compression;

namespace Compression
{
    public class CompressionWrapper
    {
        private const string PathVariable = "PATH";

        /// <summary>
        /// Runs once, before the first call to any method here.
        /// </summary>
        static CompressionWrapper()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainOnAssemblyResolve;
            AddEnvironmentPaths(GetPlatformSpecificDependencyPath());
        }

        private static string GetPlatformSpecificDependencyPath()
        {
            var bits = Environment.Is64BitProcess ? "64" : "32";
            var assemblyLocation = Assembly.GetExecutingAssembly().Location;
            var location = Path.GetDirectoryName(assemblyLocation);
            // For example, a 64-bit process whose assembly sits in folder X gets X\64Bit\.
            return Path.Combine(location, $"{bits}Bit\\");
        }

        private static Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // This is a substring match, so any requested name containing this text loads the DLL
            // from the bitness folder; other names return null and resolution goes on as usual.
            if (args.Name.Contains("Common.Communication.Compression"))
            {
                var path = Path.Combine(GetPlatformSpecificDependencyPath(), "Common.Communication.Compression.dll");
                return Assembly.LoadFrom(path);
            }
            return null;
        }

        private static void AddEnvironmentPaths(params string[] paths)
        {
            var path = new[] { Environment.GetEnvironmentVariable(PathVariable) ?? string.Empty };
            // New folders come first so they are searched first; the old PATH stays one entry, so
            // Distinct compares it whole.
            var newPath = string.Join(Path.PathSeparator.ToString(), paths.Concat(path).Distinct());
            Environment.SetEnvironmentVariable(PathVariable, newPath);

        }

        public static void DataCompressFastLZ(byte[] sourceData, byte[] outData, ref uint outLen)
        {
            FastLZWrapper.DataCompress(sourceData, outData, ref outLen);
        }

        public static void DataDecompressFastLZ(byte[] sourceData, byte[] outData, ref uint outLen, int maxOut)
        {
            FastLZWrapper.DataDecompress(sourceData, outData, ref outLen, maxOut);
        }

        public static void DataDecompressFastLZ(byte[] sourceData, byte[] outData, ref uint outLen)
        {
            FastLZWrapper.DataDecompress(sourceData, outData, ref outLen);
        }

        public static bool DataCompressLZMA(byte[] sourceData, byte[] outData, ref uint outLen, int dictSize)
        {
            return LZMAWrapper.DataCompress(sourceData, outData, ref outLen, dictSize);
        }

        /// <summary>
        /// Unlike the other methods, the output array is created by the wrapper, not passed in.
        /// </summary>
        public static bool DataDecompressLZMA(byte[] sourceData, out byte[] outData, ref uint outLen)
        {
            return LZMAWrapper.DataDecompress(sourceData, out outData, ref outLen);
        }

    }
}
