// Stand-in for the image engine's camera-profile (DCP) library, which is not rebuilt: it knows no
// profiles, so a name is its own canonical name and only synonym, and no profile is extracted.
using System.Collections.Generic;

namespace MiplWrapper
{
    public class MiplCameraProfiles
    {
        public string GetCanonizedDcpName(string name)
        {
            return name;
        }

        public IList<string> GetDcpSynonymsForName(string name)
        {
            return new List<string> { name };
        }

        public bool GetExtractedDcpProfileFromDng(string dngPath, string dcpPath)
        {
            return false;
        }
    }
}
