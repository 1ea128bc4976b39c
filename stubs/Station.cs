// Stand-in for the host program: the station, its controllers and their mechanical units, opened
// from folders.
using ABB.Robotics.RobotStudio.Controllers;
using ABB.Robotics.RobotStudio.Controllers.RapidModel;
using RobotStudio.Services.RobApi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>
    /// The open station. A station folder holds one subfolder per controller.
    /// </summary>
    public class Station : Project
    {
        public static Station ActiveStation { get; private set; }

        public RsIrc5ControllerCollection Irc5Controllers { get; } = new RsIrc5ControllerCollection();

        /// <summary>
        /// Opens the station in the folder, makes it the active one and raises ActiveProjectChanged.
        /// </summary>
        public static Station Open(string folder)
        {
            Station station = new Station();
            foreach (string controllerFolder in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.Ordinal))
            {
                station.Irc5Controllers.Add(RsIrc5Controller.Load(controllerFolder));
            }
            ActiveStation = station;
            OnActiveProjectChanged();
            return station;
        }

        /// <summary>
        /// Adds the controller, then raises ProjectObjectChanged with Create and with Insert.
        /// </summary>
        public void AddController(RsIrc5Controller controller)
        {
            Irc5Controllers.Add(controller);
            OnProjectObjectChanged(controller, ProjectObjectChangeType.Create);
            OnProjectObjectChanged(controller, ProjectObjectChangeType.Insert);
        }

        /// <summary>
        /// Raises ControllerRemoved while the controller is still in the station, then takes it out.
        /// </summary>
        public void RemoveController(RsIrc5Controller controller)
        {
            ControllerManager.OnControllerRemoved(controller.Reference);
            Irc5Controllers.Remove(controller);
        }
    }

    public class RsIrc5ControllerCollection : Collection<RsIrc5Controller>
    {
    }

    /// <summary>
    /// A controller with a new system id, its configuration, and one task per mechanical unit.
    /// </summary>
    public class RsIrc5Controller : ProjectObject
    {
        public RsIrc5Controller(string name, RobConfiguration configuration)
        {
            Name = name;
            SystemId = Guid.NewGuid().ToString();
            Reference = new ControllerObjectReference(this, configuration);
        }

        public string Name { get; }

        public string SystemId { get; }

        public List<RsMechanicalUnit> MechanicalUnits { get; } = new List<RsMechanicalUnit>();

        public List<RsTask> Tasks { get; } = new List<RsTask>();

        internal ControllerObjectReference Reference { get; }

        /// <summary>
        /// Loads a controller folder: configuration.txt is its configuration, and each *.csv file,
        /// in name order, one robot named after the file.
        /// </summary>
        public static RsIrc5Controller Load(string folder)
        {
            folder = folder.TrimEnd(Path.DirectorySeparatorChar);
            RsIrc5Controller controller = new RsIrc5Controller(Path.GetFileName(folder),
                RobConfiguration.Load(Path.Combine(folder, "configuration.txt")));
            foreach (string motionFile in Directory.GetFiles(folder, "*.csv").OrderBy(f => f, StringComparer.Ordinal))
            {
                controller.AddMechanicalUnit(new RsMechanicalUnit(Path.GetFileNameWithoutExtension(motionFile),
                    MechanicalUnitType.Robot, ReadMotion(motionFile)));
            }
            return controller;
        }

        /// <summary>
        /// Puts the unit on the next drive module, with a task T_unit that drives its mechanism.
        /// </summary>
        public void AddMechanicalUnit(RsMechanicalUnit unit)
        {
            MechanicalUnits.Add(unit);
            unit.DriveModule = MechanicalUnits.Count;
            Tasks.Add(new RsTask("T_" + unit.Name, unit.Mechanism));
        }

        public RsMechanicalUnit[] FindMechanicalUnitsByMechanism(Mechanism mechanism)
        {
            return MechanicalUnits.Where(u => u.Mechanism == mechanism).ToArray();
        }

        /// <summary>
        /// One row per line after the header: time, then torque and speed of axes 1 to 6.
        /// </summary>
        private static List<double[]> ReadMotion(string file)
        {
            return File.ReadLines(file).Skip(1).Where(line => line.Trim().Length > 0)
                .Select(line => line.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray())
                .ToList();
        }
    }

    public enum MechanicalUnitType
    {
        Robot,
        External
    }

    public class RsMechanicalUnit
    {
        public RsMechanicalUnit(string name, MechanicalUnitType type, IList<double[]> motion)
        {
            Name = name;
            MechanicalUnitType = type;
            Mechanism = new Mechanism(name);
            Motion = motion;
        }

        public string Name { get; }

        public MechanicalUnitType MechanicalUnitType { get; }

        public Mechanism Mechanism { get; }

        /// <summary>
        /// Drive module counted from 1.
        /// </summary>
        public int DriveModule { get; internal set; }

        /// <summary>
        /// The motion that the simulation plays: time, then torque and speed of axes 1 to 6.
        /// </summary>
        public IList<double[]> Motion { get; }
    }

    public class Mechanism
    {
        public Mechanism(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace ABB.Robotics.RobotStudio.Controllers.RapidModel
{
    public class RsTask
    {
        public RsTask(string displayName, Stations.Mechanism mechanism)
        {
            DisplayName = displayName;
            Mechanism = mechanism;
        }

        public string DisplayName { get; }

        public Stations.Mechanism Mechanism { get; }
    }
}
