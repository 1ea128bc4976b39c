/*
 * A document window captioned with the add-in name; its content is a SetupCtrl built over the
 * given setup data and prediction.
 */
using ABB.Robotics.RobotStudio.Environment;

namespace GearboxHeatPrediction
{
    public class GearboxHeatWindow : DocumentWindow
    {
        public GearboxHeatWindow(SetupData setupData, Prediction prediction)
        {
            Caption = GearboxResource.GearboxHeatPrediction;
            Control = new SetupCtrl(ref setupData, prediction);
        }
    }
}
