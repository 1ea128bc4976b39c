// Stand-in for the host program: the project and the project-object events that the add-in follows.
using System;

namespace ABB.Robotics.RobotStudio
{
    /// <summary>
    /// The open project; opening another one raises ActiveProjectChanged.
    /// </summary>
    public class Project : ProjectObject
    {
        public static event EventHandler ActiveProjectChanged;

        protected static void OnActiveProjectChanged()
        {
            ActiveProjectChanged?.Invoke(null, EventArgs.Empty);
        }
    }

    /// <summary>
    /// An object of the project; creating or inserting one raises ProjectObjectChanged.
    /// </summary>
    public class ProjectObject
    {
        public static event EventHandler<ProjectObjectChangedEventArgs> ProjectObjectChanged;

        protected static void OnProjectObjectChanged(ProjectObject changedObject, ProjectObjectChangeType changeType)
        {
            ProjectObjectChanged?.Invoke(changedObject, new ProjectObjectChangedEventArgs(changedObject, changeType));
        }
    }

    public class ProjectObjectChangedEventArgs : EventArgs
    {
        public ProjectObjectChangedEventArgs(ProjectObject changedObject, ProjectObjectChangeType changeType)
        {
            ChangedObject = changedObject;
            ChangeType = changeType;
        }

        public ProjectObject ChangedObject { get; }

        public ProjectObjectChangeType ChangeType { get; }
    }

    public enum ProjectObjectChangeType
    {
        Create,
        Insert
    }
}
