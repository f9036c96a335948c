// Stand-in for the torneTec EIF host program: its object container, file locations, object
// factory, GUI configuration and messages, as far as the A2L exporter plug-in calls them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.EIF.GUI.Definitions.Interfaces;
using torneTec.EIF.Messages.Definitions;
using torneTec.EIF.Messages.Definitions.Interfaces;

namespace torneTec.EIF
{
    /// <summary>
    /// Named objects that the plug-in hands to the data kernel with its accessors.
    /// </summary>
    public class Container
    {
        readonly Dictionary<string, object> items = new Dictionary<string, object>();

        public Container(string name, string description)
        {
        }

        public void Add(Type type, object item)
        {
            Add(type.FullName, type, item);
        }

        public void Add(string name, Type type, object item)
        {
            items[name] = item;
        }
    }

    public class Location
    {
        readonly string uri;

        public Location(string uri)
        {
            this.uri = uri;
        }

        /// <summary>
        /// "file://.\Config\X.a2t" gives the full local path of Config/X.a2t under the current
        /// directory.
        /// </summary>
        public string GetFilePathAndName()
        {
            string path = uri.Substring("file://".Length).Replace('\\', Path.DirectorySeparatorChar);
            return Path.GetFullPath(path);
        }
    }

    /// <summary>
    /// The host's settings object, created anew by name wherever the plug-in needs it: the host
    /// sets the accesses and the project folder once, and every message goes to standard output.
    /// </summary>
    public class GuiConfiguration : Object.Object, IFGUILibrary, IFMessages
    {
        public static object ManagementAccess;
        public static object KernelAccess;
        public static string ProjectFolder;

        public object GetManagementAccess() { return ManagementAccess; }
        public object GetKernelAccess() { return KernelAccess; }
        public string GetProjectFolder() { return ProjectFolder; }

        public void AddMessage(MessageType type, string module, object source, string format, params object[] args)
        {
            Console.WriteLine("{0}: {1}: {2}", type, module, string.Format(format, args));
        }
    }
}

namespace torneTec.EIF.Object
{
    public class Object
    {
        /// <summary>
        /// Creates the class of that full name from the loaded assemblies.
        /// </summary>
        public static T CreateObject<T>(string name)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).First(t => t != null);
            return (T)Activator.CreateInstance(type);
        }

        public T GetInterface<T>()
        {
            return (T)(object)this;
        }

        public static T GetInterface<T>(Object obj)
        {
            return obj.GetInterface<T>();
        }
    }
}

namespace torneTec.EIF.Messages.Definitions
{
    public enum MessageType
    {
        Info,
        Warning,
        Error,
        WARNING = Warning,
        ERROR = Error,
    }
}

namespace torneTec.EIF.Messages.Definitions.Interfaces
{
    public interface IFMessages
    {
        void AddMessage(MessageType type, string module, object source, string format, params object[] args);
    }
}
