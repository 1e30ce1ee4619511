// Stand-in for SharePoint's web application, web.config modification, timer job and farm classes,
// written for this project. Each web application (host) is one XML file, webapps/<host>.xml below
// the state folder, holding its web.config modifications and job definitions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;

namespace Microsoft.SharePoint.Administration
{
    public enum SPWebConfigModificationType
    {
        EnsureChildNode,
        EnsureAttribute,
        EnsureSection
    }

    public class SPWebConfigModification
    {
        public SPWebConfigModification()
        {
        }

        public SPWebConfigModification(string name, string xpath)
        {
            Name = name;
            Path = xpath;
        }

        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Path { get; set; }
        [XmlAttribute] public string Owner { get; set; }
        [XmlAttribute] public uint Sequence { get; set; }
        [XmlAttribute] public SPWebConfigModificationType Type { get; set; }
        public string Value { get; set; }

        /// <summary>Equal when all fields are equal, so Remove finds the entry that was added.</summary>
        public override bool Equals(object obj)
        {
            SPWebConfigModification other = obj as SPWebConfigModification;
            return other != null && Name == other.Name && Path == other.Path && Owner == other.Owner
                && Sequence == other.Sequence && Type == other.Type && Value == other.Value;
        }

        public override int GetHashCode()
        {
            return (Name + "|" + Path + "|" + Value).GetHashCode();
        }
    }

    [XmlRoot("WebApplication")]
    public class WebApplicationData
    {
        [XmlAttribute] public string Name;
        [XmlArrayItem("Modification")] public List<SPWebConfigModification> WebConfigModifications = new List<SPWebConfigModification>();
        [XmlElement("Job")] public List<JobData> Jobs = new List<JobData>();
    }

    public class JobData
    {
        [XmlAttribute] public string Name;
        [XmlAttribute] public string Type;
        public SPSchedule Schedule;
        [XmlArrayItem("Property")] public List<PropertyData> Properties = new List<PropertyData>();
    }

    public class SPWebApplication
    {
        private readonly string _path;
        internal readonly WebApplicationData Data;
        private readonly Collection<SPWebConfigModification> _modifications;

        internal SPWebApplication(string name)
        {
            _path = System.IO.Path.Combine(System.IO.Path.Combine(StubState.Root, "webapps"), name.Replace(':', '_') + ".xml");
            Data = StubState.Load<WebApplicationData>(_path);
            Data.Name = name;
            _modifications = new Collection<SPWebConfigModification>(Data.WebConfigModifications);
        }

        public Collection<SPWebConfigModification> WebConfigModifications { get { return _modifications; } }

        public SPWebService WebService { get { return new SPWebService(); } }

        public SPJobDefinitionCollection JobDefinitions { get { return new SPJobDefinitionCollection(this); } }

        public void Update(bool ensure)
        {
            Save();
        }

        internal void Save()
        {
            StubState.Save(_path, Data);
        }
    }

    public class SPWebService
    {
        /// <summary>
        /// SharePoint writes the modifications into the web.config files of its servers; the
        /// stand-in has no servers, its web application state file holds the modifications.
        /// </summary>
        public void ApplyWebConfigModifications()
        {
        }
    }

    public class SPJobDefinition
    {
        private readonly SPWebApplication _webApplication;
        private readonly Hashtable _properties = new Hashtable();

        public SPJobDefinition(string name, SPWebApplication webApplication)
        {
            Name = name;
            _webApplication = webApplication;
        }

        public string Name { get; set; }

        public SPSchedule Schedule { get; set; }

        public Hashtable Properties { get { return _properties; } }

        /// <summary>Saves the job in its web application, in place of one of the same name.</summary>
        public void Update()
        {
            _webApplication.Data.Jobs.RemoveAll(j => j.Name == Name);
            _webApplication.Data.Jobs.Add(new JobData { Name = Name, Type = GetType().AssemblyQualifiedName, Schedule = Schedule, Properties = StubState.ToList(_properties) });
            _webApplication.Save();
        }

        public void Delete()
        {
            _webApplication.Data.Jobs.RemoveAll(j => j.Name == Name);
            _webApplication.Save();
        }
    }

    /// <summary>The jobs of a web application; a job may be deleted while they are enumerated.</summary>
    public class SPJobDefinitionCollection : IEnumerable<SPJobDefinition>
    {
        private readonly SPWebApplication _webApplication;

        internal SPJobDefinitionCollection(SPWebApplication webApplication)
        {
            _webApplication = webApplication;
        }

        public IEnumerator<SPJobDefinition> GetEnumerator()
        {
            foreach (JobData job in _webApplication.Data.Jobs.ToArray())
            {
                SPJobDefinition definition = new SPJobDefinition(job.Name, _webApplication) { Schedule = job.Schedule };
                foreach (PropertyData property in job.Properties)
                    definition.Properties[property.Name] = property.Value;
                yield return definition;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SPFarm
    {
        /// <summary>
        /// In this stub, every call returns a new farm object; SharePoint returns the local
        /// server's farm, or null when the server is not joined to a farm.
        /// </summary>
        public static SPFarm Local { get { return new SPFarm(); } }

        public SPServiceCollection Services { get { return new SPServiceCollection(); } }
    }

    public class SPServiceCollection
    {
        /// <summary>
        /// In this stub, this always constructs a new T; SharePoint returns the farm's existing
        /// service of that type, or null when none is registered.
        /// </summary>
        public T GetValue<T>() where T : new()
        {
            return new T();
        }
    }
}
