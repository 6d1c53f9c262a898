/*
 * Pairs a ShareNameInfos.ShareNameInfo key with an unsigned count value.
 */
using System.Security.Principal;

namespace WlanCommon
{
    public struct CountedKey
    {
        public ShareNameInfos.ShareNameInfo Key;
        public uint Count;
    }
}
