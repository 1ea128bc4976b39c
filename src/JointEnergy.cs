/*
 * Holds per-joint result values; fanPossible starts true unless set otherwise.
 */
namespace GearboxHeatPrediction
{
    public class JointEnergy
    {
        public double suppliedEnergy;
        public int numberOfSamples;
        public double percentageOfPowerLimit;
        public bool fanPossible = true;
    }
    }
