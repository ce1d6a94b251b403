/*
 * A store entry, identified only by its system name.
 */
using System;

namespace Store
{
    [Serializable]
    public class StoreItem
    {
        public string SystemName;
    }
}
