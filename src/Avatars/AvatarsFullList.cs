/*
 * Asset holding an array of AvatarList groups, each with its own avatars.
 */
using System;
using UnityEngine;

namespace Avatars
{
    [Serializable]
    [CreateAssetMenu(fileName = "_AvatarsList", menuName = "Scriptable Objects/Avatars Full List")]
    public class AvatarsFullList : ScriptableObject
    {
        public AvatarList[] List;
    }
}
