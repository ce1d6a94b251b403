/*
 * Tracks whether the location tabs panel is collapsed or expanded, kept in a holder object. Expand
 * and Collapse only set that state and log it.
 */
using UnityEngine;
using Utils;

namespace UI.LocationTabs
{
    /// <summary>
    /// The location's tabs panel, collapsed or expanded.
    /// </summary>
    public class LocationUiSystem : Singleton<LocationUiSystem>
    {
        public enum TabsState
        {
            Collapsed,
            Expanded,
        }

        /// <summary>
        /// StateHolder takes this constant as its starting state, so the panel begins collapsed.
        /// </summary>
        public const TabsState Collapsed = TabsState.Collapsed;

        public StateHolder State = new StateHolder();

        public void Expand()
        {
            State.CurrentState = TabsState.Expanded;
            Debug.Log("Location tabs expanded");
        }

        public void Collapse()
        {
            State.CurrentState = TabsState.Collapsed;
            Debug.Log("Location tabs collapsed");
        }

        public class StateHolder
        {
            public TabsState CurrentState = Collapsed;
        }
    }
}
