// Stand-in for the host program's data kernel (TorneTec.Hbc.Data): an in-memory model of typed
// objects, named values and named relations, loaded from a plain XML file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace TorneTec.Hbc.Data
{
    public interface IObjectBase { }

    public interface IAccessTransaction { }

    public interface IDataAccessor<T>
    {
        T GetValue(IObjectBase obj);
        void SetValue(IObjectBase obj, T value);
    }

    public interface IRelationAccessor
    {
        IEnumerable<IObjectBase> Children(IObjectBase parent);
        void Add(IEnumerable<IObjectBase> children, IObjectBase parent);
        void Set(IObjectBase parent, IEnumerable<IObjectBase> children);
    }

    public interface IGenerator<T>
    {
        T Generate();
    }

    class DataObject : IObjectBase
    {
        internal string Id;
        internal string EntityType;
        internal Dictionary<string, object> Values = new Dictionary<string, object>();
    }

    /// <summary>
    /// One kernel: the declared entity types, the objects and their relations.
    /// </summary>
    public class Access
    {
        internal readonly Dictionary<string, Type> valueTypes = new Dictionary<string, Type>();
        internal readonly Dictionary<string, List<KeyValuePair<string, object>>> entityTypes = new Dictionary<string, List<KeyValuePair<string, object>>>();
        internal readonly List<DataObject> objects = new List<DataObject>();
        internal readonly Dictionary<string, Dictionary<IObjectBase, List<IObjectBase>>> relations = new Dictionary<string, Dictionary<IObjectBase, List<IObjectBase>>>();

        public Access()
        {
            DataAspect = new DataAspect(this);
            TransactionAspect = new TransactionAspect();
        }

        public DataAspect DataAspect { get; private set; }
        public TransactionAspect TransactionAspect { get; private set; }

        /// <summary>
        /// Loads &lt;Type&gt; declarations and &lt;Object&gt; elements; a relation names the ids of
        /// its children, which may be loaded before or later in the same file.
        /// </summary>
        public void Load(string xmlFile)
        {
            XElement root = XDocument.Load(xmlFile).Root;
            foreach (XElement type in root.Elements("Type"))
            {
                entityTypes[(string)type.Attribute("Name")] = type.Elements("Value")
                    .Select(v => new KeyValuePair<string, object>((string)v.Attribute("Name"), Parse(v))).ToList();
            }
            var links = new List<Tuple<DataObject, XElement>>();
            foreach (XElement element in root.Elements("Object"))
            {
                DataObject obj = NewObject((string)element.Attribute("Type"), (string)element.Attribute("Id"));
                foreach (XElement value in element.Elements("Value"))
                {
                    obj.Values[(string)value.Attribute("Name")] = Parse(value);
                }
                links.AddRange(element.Elements("Relation").Select(r => Tuple.Create(obj, r)));
            }
            foreach (var link in links)
            {
                IEnumerable<IObjectBase> children = link.Item2.Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(Find);
                new RelationAccessor(this, (string)link.Item2.Attribute("Name")).Add(children, link.Item1);
            }
        }

        public IObjectBase Find(string id)
        {
            return objects.First(o => o.Id == id);
        }

        public IEnumerable<IObjectBase> FindAll(string entityType)
        {
            return objects.Where(o => o.EntityType == entityType).ToList();
        }

        /// <summary>
        /// A new object of the entity type, holding the values and defaults declared for it.
        /// </summary>
        internal DataObject NewObject(string entityType, string id)
        {
            var obj = new DataObject { Id = id ?? entityType + "#" + objects.Count, EntityType = entityType };
            List<KeyValuePair<string, object>> declared;
            if (entityTypes.TryGetValue(entityType, out declared))
            {
                foreach (var value in declared)
                {
                    obj.Values[value.Key] = value.Value;
                }
            }
            objects.Add(obj);
            return obj;
        }

        /// <summary>
        /// The Type attribute names a System type and declares it for the value name; without it
        /// the type declared before for that name is taken, else String. Integers may be written
        /// in hex with a 0x prefix.
        /// </summary>
        object Parse(XElement value)
        {
            string name = (string)value.Attribute("Name");
            string typeName = (string)value.Attribute("Type");
            Type type;
            if (typeName != null)
            {
                valueTypes[name] = type = Type.GetType("System." + typeName, true);
            }
            else if (!valueTypes.TryGetValue(name, out type))
            {
                type = typeof(string);
            }
            string text = value.Value.Trim();
            if (type == typeof(string))
            {
                return value.Value;
            }
            if (text.StartsWith("0x"))
            {
                return Convert.ChangeType(Convert.ToUInt64(text.Substring(2), 16), type, CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    public class DataAspect
    {
        readonly Access access;

        internal DataAspect(Access access)
        {
            this.access = access;
        }

        public IDataAccessor<T> GetDataAccessor<T>(string name)
        {
            return new DataAccessor<T>(access, name);
        }

        public IRelationAccessor GetRelationAccessor(string name, torneTec.EIF.Container container)
        {
            return new RelationAccessor(access, name);
        }

        public IGenerator<T> GetGenerator<T>(string entityType)
        {
            return new Generator<T>(access, entityType);
        }
    }

    /// <summary>
    /// Transactions are tokens: the model is read and written directly.
    /// </summary>
    public class TransactionAspect
    {
        class Transaction : IAccessTransaction { }

        public IAccessTransaction StartReadTransaction() { return new Transaction(); }
        public void EndReadTransaction(IAccessTransaction transaction) { }
        public IAccessTransaction StartWriteTransaction(bool writing = true) { return new Transaction(); }
        public void EndWriteTransaction(IAccessTransaction transaction) { }
        public void SwitchToWritingState(IAccessTransaction transaction) { }
        public void SwitchToReadingState(IAccessTransaction transaction) { }
    }

    class DataAccessor<T> : IDataAccessor<T>
    {
        readonly Access access;
        readonly string name;

        internal DataAccessor(Access access, string name)
        {
            this.access = access;
            this.name = name;
        }

        public T GetValue(IObjectBase obj)
        {
            var data = obj as DataObject;
            object value = null;
            if (data == null)
            {
                return default(T);
            }
            if (name == "EntityTypeName")
            {
                value = data.EntityType;
            }
            else if (name == "DataAccessorNames")
            {
                value = data.Values.Keys.ToList();
            }
            else
            {
                data.Values.TryGetValue(name, out value);
            }
            if (value == null)
            {
                return default(T);
            }
            return value is T ? (T)value : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public void SetValue(IObjectBase obj, T value)
        {
            object stored = value;
            Type type;
            if (stored != null && access.valueTypes.TryGetValue(name, out type) && !type.IsInstanceOfType(stored))
            {
                stored = Convert.ChangeType(stored, type, CultureInfo.InvariantCulture);
            }
            ((DataObject)obj).Values[name] = stored;
        }
    }

    /// <summary>
    /// Ordered children per parent under a name; a name ending in "Inverse" answers the parents
    /// of a child under the name without it. The kernel derives the SREC exporters an IF_DATA
    /// may take its ECU application from: those among the exporters of the application of its
    /// A2L exporter.
    /// </summary>
    class RelationAccessor : IRelationAccessor
    {
        const string inverseSuffix = "Inverse";
        readonly Access access;
        readonly Dictionary<IObjectBase, List<IObjectBase>> links;
        readonly bool inverse;
        readonly bool ifDataToSrec;

        internal RelationAccessor(Access access, string name)
        {
            this.access = access;
            ifDataToSrec = name == "torneTec_EIF_Datahandler_Exporter_IF_DATA2Srec";
            inverse = name.EndsWith(inverseSuffix);
            if (inverse)
            {
                name = name.Substring(0, name.Length - inverseSuffix.Length);
            }
            if (!access.relations.TryGetValue(name, out links))
            {
                access.relations[name] = links = new Dictionary<IObjectBase, List<IObjectBase>>();
            }
        }

        public IEnumerable<IObjectBase> Children(IObjectBase parent)
        {
            List<IObjectBase> children;
            if (parent == null)
            {
                return new List<IObjectBase>();
            }
            if (ifDataToSrec)
            {
                return new RelationAccessor(access, "torneTec_EIF_Exporter_File_A2L_IF_DATAInverse").Children(parent)
                    .SelectMany(new RelationAccessor(access, "torneTec_EIF_Datahandler_Exporter_Application").Children)
                    .SelectMany(new RelationAccessor(access, "torneTec_EIF_Exporter_Application").Children)
                    .Where(e => ((DataObject)e).EntityType == "torneTec_EIF_Exporter_File_Srec").ToList();
            }
            if (inverse)
            {
                return links.Where(l => l.Value.Contains(parent)).Select(l => l.Key).ToList();
            }
            return links.TryGetValue(parent, out children) ? children.ToList() : new List<IObjectBase>();
        }

        public void Add(IEnumerable<IObjectBase> children, IObjectBase parent)
        {
            List<IObjectBase> list;
            if (!links.TryGetValue(parent, out list))
            {
                links[parent] = list = new List<IObjectBase>();
            }
            list.AddRange(children);
        }

        public void Set(IObjectBase parent, IEnumerable<IObjectBase> children)
        {
            links[parent] = children.ToList();
        }
    }

    class Generator<T> : IGenerator<T>
    {
        readonly Access access;
        readonly string entityType;

        internal Generator(Access access, string entityType)
        {
            this.access = access;
            this.entityType = entityType;
        }

        public T Generate()
        {
            return (T)(object)access.NewObject(entityType, null);
        }
    }
}
