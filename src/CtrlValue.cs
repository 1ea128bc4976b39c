/*
 * Pairs an RsIrc5Controller with an RsMechanicalUnit in a plain holder. The constructor sets both
 * fields, and the two properties read and replace them.
 */
using ABB.Robotics.RobotStudio.Stations;

namespace GearboxHeatPrediction
{
    public class CtrlValue
    {
        RsIrc5Controller _rsIrc5Controller;

        RsMechanicalUnit _rsMechanicalUnit;

        public CtrlValue(RsIrc5Controller ctrl, RsMechanicalUnit mech)
        {
            _rsIrc5Controller = ctrl;
            _rsMechanicalUnit = mech;
        }

        public RsIrc5Controller Ctrl
        {
            get
            { return _rsIrc5Controller; }
            set
            { _rsIrc5Controller = value; }
        }

        public RsMechanicalUnit Mech
        {
            get
            { return _rsMechanicalUnit; }
            set
            { _rsMechanicalUnit = value; }
        }

    };
}
