/*
 * Holds per-joint configuration as public fields: a motor heat transfer factor, gear power loss
 * averages, numbered gear and motor factors, a gear power loss limit and a fan flag that starts
 * true.
 */
namespace GearboxHeatPrediction
{
    class JointCfg
    {
        public double motorHeatTransferFactor;

        public double gearPowerLossAverage40c, gearPowerLossAverage50c;
        public double gearFactor1;
        public double gearFactor2;
        public double gearFactor3;
        public double gearFactor4;
        public double gearFactor5;
        public double gearFactor6;
        public double gearFactor7;
        public double gearFactor8;
        public double gearFactor9;
        public double motorFactor1, motorFactor2, motorFactor3, motorFactor4, motorFactor5;
        public double gearPowerLossLimit;
        public bool fanPossible = true;
    }
}
