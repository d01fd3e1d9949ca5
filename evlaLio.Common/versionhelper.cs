/*
 * Converts firmware version bytes into a Version.
 */
using System;
using System.Linq;

namespace evlaLio.Common
{
    public static class VersionHelper
    {
        public static readonly Version EarliestLondonFirmwareVersion = new Version(5, 0);

        public static bool TryGetFromBytes(byte[] bytes, out Version version)
        {
            version = null;
            if (bytes == null || bytes.Length < 4)
            {
                return false;
            }

            var fromByteArrayString = string.Join(".", bytes.Take(4));

            try
            {
                version = new Version(fromByteArrayString);
                return true;
            }
            catch 
            {
                return false;
            }
        }
    }
}
