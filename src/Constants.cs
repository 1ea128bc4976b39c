/*
 * Holds shared compile-time constants: a joint count and a sink name.
 */
namespace GearboxHeatPrediction
{
    static class Constants
    {
        public const int Joints = 6; // Anzahl Achsen
        public const string SinkName = "SinkPrediction";
    }
}
