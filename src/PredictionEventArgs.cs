/*
 * Event data for a prediction outcome: a result flag, cycle and waiting error flags, and a list of
 * per-joint energies. The constructor sets all four, and each property can replace its value.
 */
using System;
using System.Collections.Generic;

namespace GearboxHeatPrediction
{
    public class PredictionEventArgs : EventArgs
    {
        private bool cycleError;
        private bool waitingError;
        private bool result;
        private List<JointEnergy> jointEnergy;

        public PredictionEventArgs(bool bResult, bool bCycle, bool bWaiting, List<JointEnergy> jointEnergies)
        {
            result = bResult;
            cycleError = bCycle;
            waitingError = bWaiting;
            // The list reference is stored as given, so later changes the caller makes to that
            // list show through JointEnergy.
            jointEnergy = jointEnergies;
        }

        public bool CycleError { get => cycleError; set => cycleError = value; }
        public bool WaitingError { get => waitingError; set => waitingError = value; }
        public bool Result { get => result; set => result = value; }
        public List<JointEnergy> JointEnergy { get => jointEnergy; set => jointEnergy = value; }
    };
}
