/*
 * Asset listing the store's items, each known by its system name.
 */
using System;
using UnityEngine;

namespace Store
{
    [Serializable]
    [CreateAssetMenu(fileName = "StoreItemsList", menuName = "Scriptable Objects/Store Items List")]
    public class StoreItemsList : ScriptableObject
    {
        public StoreItem[] StoreItems;
    }
}
