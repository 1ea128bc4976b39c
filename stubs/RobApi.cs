// Stand-in for the host program: a controller's connection, with its configuration read from a
// file and its mechanical units' data.
using ABB.Robotics.RobotStudio.Stations;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi
{
    public class RobControllerConnection
    {
        internal RobControllerConnection(RobConfiguration configuration, RobMotion motion)
        {
            Configuration = configuration;
            Motion = motion;
        }

        /// <summary>
        /// The stand-in's controllers are virtual ones in the station, so they are always
        /// connected.
        /// </summary>
        public bool IsConnected
        {
            get { return true; }
        }

        public RobConfiguration Configuration { get; }

        public RobMotion Motion { get; }
    }

    /// <summary>
    /// A controller's configuration: one instance a line, "GROUP TYPE INSTANCE" followed by pairs
    /// "-attribute value"; '#' starts a comment.
    /// </summary>
    public class RobConfiguration
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.Ordinal);

        /// <summary>
        /// Reads the file; a missing file gives an empty configuration.
        /// </summary>
        public static RobConfiguration Load(string file)
        {
            RobConfiguration configuration = new RobConfiguration();
            if (!File.Exists(file))
            {
                return configuration;
            }
            foreach (string line in File.ReadLines(file))
            {
                int comment = line.IndexOf('#');
                string[] words = (comment < 0 ? line : line.Substring(0, comment))
                    .Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 3; i + 1 < words.Length; i += 2)
                {
                    configuration._values[Key(words[0], words[1], words[2], words[i].TrimStart('-'))] = words[i + 1];
                }
            }
            return configuration;
        }

        /// <summary>
        /// The configured value; the task faults when it is absent or not of type T.
        /// </summary>
        public Task<T> GetAttributeValue<T>(string group, string service, string instance, string name)
        {
            try
            {
                string value = _values[Key(group, service, instance, name)];
                return Task.FromResult((T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture));
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }

        /// <summary>
        /// The configured value, or defaultValue when it is absent.
        /// </summary>
        public Task<T> TryGetAttributeValue<T>(string group, string service, string instance, string name, T defaultValue)
        {
            if (!_values.ContainsKey(Key(group, service, instance, name)))
            {
                return Task.FromResult(defaultValue);
            }
            return GetAttributeValue<T>(group, service, instance, name);
        }

        private static string Key(string group, string service, string instance, string name)
        {
            return group + " " + service + " " + instance + " " + name;
        }
    }

    public class RobMotion
    {
        private readonly RsIrc5Controller _controller;

        internal RobMotion(RsIrc5Controller controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// Each mechanical unit's name and its drive module counted from 0.
        /// </summary>
        public Task<MechanicalUnitData[]> GetMechanicalUnitsData()
        {
            return Task.FromResult(_controller.MechanicalUnits
                .Select(u => new MechanicalUnitData(u.Name, u.DriveModule - 1)).ToArray());
        }
    }

    public class MechanicalUnitData
    {
        public readonly string name;

        public readonly int driveModule;

        internal MechanicalUnitData(string name, int driveModule)
        {
            this.name = name;
            this.driveModule = driveModule;
        }
    }
}
