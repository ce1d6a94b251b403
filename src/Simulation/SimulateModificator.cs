/*
 * Holds one multiplier: a fixed value, or a formula read at the level of the building that
 * provides it. The source building decides when the value counts, and the target building decides
 * which building it affects.
 */
using Enums;
using Utils;

namespace Simulation
{
    public class SimulateModificator
    {
        private Formula _formula;
        private ModificatorTypes _type;

        private SimulateBuilding _sourceBuilding;
        private SimulateBuilding _targetBuilding;
        private double _value = -1;

        public void Init(double value, Formula formula, ModificatorTypes type, SimulateBuilding sourceBuilding, SimulateBuilding targetBuilding)
        {
            _value = value;
            _formula = formula;
            _type = type;

            _targetBuilding = targetBuilding;
            _sourceBuilding = sourceBuilding;
        }

        public ModificatorTypes Type => _type;

        public SimulateBuilding SourceBuilding => _sourceBuilding;

        public SimulateBuilding TargetBuilding => _targetBuilding;


        public double GetValue(int level)
        {
            if (_formula == null)
            {
                return _value;
            }

            return _formula.GetDoubleValue(level);
        }

        /// <summary>
        /// With no source it returns the fixed value, as used for improvements and the booster. A
        /// level-0 source returns 1, so unbuilt buildings leave products unchanged. Otherwise it
        /// returns the formula at the source's level, or the fixed value when there is no formula.
        /// </summary>
        public double GetValue()
        {
            if (SourceBuilding == null)
            {
                return _value;
            }

            if (SourceBuilding.Level == 0)
            {
                return 1;
            }

            return GetValue(SourceBuilding.Level);
        }

        /// <summary>
        /// Unlike GetValue, this has no level-0 rule and reads the formula at level + 1.
        /// </summary>
        public double GetValueOnNextLevel()
        {
            if (SourceBuilding == null)
            {
                return _value;
            }

            return GetValue(SourceBuilding.Level + 1);
        }
    }
}
