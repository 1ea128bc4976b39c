// Stand-in for the host program: the controller manager, which hands out a connection to each
// controller of the open station, and the helpers that find controllers and tasks there.
using ABB.Robotics.RobotStudio.Controllers.RapidModel;
using ABB.Robotics.RobotStudio.Stations;
using RobotStudio.Services.RobApi;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ABB.Robotics.RobotStudio.Controllers
{
    /// <summary>
    /// Lookups go through Station.ActiveStation: the indexer and GetControllerFromSystemId give
    /// null when no station is open or no controller matches, and GetTasksFromStation joins every
    /// controller's tasks. ControllerRemoved fires only when internal code calls
    /// OnControllerRemoved, with a null sender.
    /// </summary>
    public static class ControllerManager
    {
        public static ControllerReferenceCollection ControllerReferences { get; } = new ControllerReferenceCollection();

        public static event EventHandler<ControllerReferenceChangedEventArgs> ControllerRemoved;

        internal static void OnControllerRemoved(ControllerObjectReference controller)
        {
            ControllerRemoved?.Invoke(null, new ControllerReferenceChangedEventArgs(controller));
        }
    }

    /// <summary>
    /// The references of the open station's controllers, by system id; null for any other id.
    /// </summary>
    public class ControllerReferenceCollection
    {
        public ControllerObjectReference this[Guid systemId]
        {
            get
            {
                RsIrc5Controller controller = Station.ActiveStation?.Irc5Controllers
                    .FirstOrDefault(c => new Guid(c.SystemId) == systemId);
                return controller?.Reference;
            }
        }
    }

    public class ControllerObjectReference
    {
        internal ControllerObjectReference(RsIrc5Controller controller, RobConfiguration configuration)
        {
            SystemIdString = controller.SystemId;
            RobControllerConnection = new RobControllerConnection(configuration, new RobMotion(controller));
        }

        public string SystemIdString { get; }

        public RobControllerConnection RobControllerConnection { get; }
    }

    public class ControllerReferenceChangedEventArgs : EventArgs
    {
        public ControllerReferenceChangedEventArgs(ControllerObjectReference controller)
        {
            Controller = controller;
        }

        public ControllerObjectReference Controller { get; }
    }
}

namespace ABBInternal.Controller
{
    public static class VcUtils
    {
        public static RsIrc5Controller GetControllerFromSystemId(string systemId)
        {
            return Station.ActiveStation?.Irc5Controllers.FirstOrDefault(c => c.SystemId == systemId);
        }
    }

    public static class ControllerHelper
    {
        public static IEnumerable<RsTask> GetTasksFromStation(Station station)
        {
            return station.Irc5Controllers.SelectMany(c => c.Tasks);
        }
    }
}
