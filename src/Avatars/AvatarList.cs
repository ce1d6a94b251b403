/*
 * Asset holding one group of avatars with a shared Price. The empty nested subclass gives
 * ReorderableArray<AvatarData> a concrete serializable type.
 */
using System;
using System.Collections.Generic;
using Malee;
using UnityEngine;

namespace Avatars
{
    [Serializable]
    [CreateAssetMenu(fileName = "AvatarList", menuName = "Scriptable Objects/Avatars List")]
    public class AvatarList : ScriptableObject
    {
        public int Price;

        [Reorderable]
        public AvatarListChild Avatars;
        [System.Serializable]
        public class AvatarListChild : ReorderableArray<AvatarData>
        {
        }
    }
}
