using UnityEngine;

namespace Locations
{
    /// <summary>
    /// Shows a list of the locations' names in the inspector.
    /// </summary>
    public class LocationsDropdownAttribute : PropertyAttribute
    {
    }
}
