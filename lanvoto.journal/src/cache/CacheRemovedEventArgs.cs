/*
 * Event data holding a removed cache entry's key, value and removal reason.
 */
using System;

namespace lanvoto.cache
{
    public class CacheRemovedEventArgs : EventArgs
    {
        public string Key { get; private set; }

        public object Value { get; private set; }

        public string RemoveReason { get; private set; }
    }
}
