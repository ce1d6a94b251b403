/*
 * Asset holding the building parameters, which BuildingsPool searches by building name.
 */
using System;
using UnityEngine;

namespace Locations
{
    [Serializable]
    [CreateAssetMenu(fileName = "BuildingParams", menuName = "Scriptable Objects/Building Params")]
    public class BuildingParams : ScriptableObject
    {
        public BuidingParameters[] Buildings;
    }
}
