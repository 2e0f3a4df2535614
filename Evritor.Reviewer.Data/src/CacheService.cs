/*
 * Holds one process-wide static dictionary mapping string keys to lists of CacheResult entries.
 */
using Nordemex.Bridge.Reviewer;
using System;
using System.Collections.Generic;

namespace Evritor.Reviewer.Data
{
    static public class CacheService
    {
        static public Dictionary<String, List<CacheResult>> _cacheResult;
    }
}
