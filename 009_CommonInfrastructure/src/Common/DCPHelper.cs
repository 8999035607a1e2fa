/*
 * Exposes camera-profile lookups as static calls, forwarding each one to a single
 * MiplCameraProfiles instance that the static constructor creates once and every caller then
 * shares.
 */
using System.Collections.Generic;
using MiplWrapper;

namespace Common.Infrastructure.Common
{
    public static class DCPHelper
    {
        private static readonly MiplCameraProfiles _miplCameraProfiles;

        static DCPHelper()
        {
            _miplCameraProfiles = new MiplCameraProfiles();
        }

        public static string GetCanonizedDcpName(string name)
        {
            return _miplCameraProfiles.GetCanonizedDcpName(name);
        }

        public static IList<string> GetDcpSynonymsForName(string name)
        {
            return _miplCameraProfiles.GetDcpSynonymsForName(name);
        }

        public static bool GetExtractedDcpProfileFromDng(string dngPath, string dcpPath)
        {
            return _miplCameraProfiles.GetExtractedDcpProfileFromDng(dngPath, dcpPath);
        }
    }
}
