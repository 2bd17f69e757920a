using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace ca.veltania.csogateway.Configuration
{
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("xsd", "2.0.50727.42")]
    public class TypeInformation
    {
        private DependencyInformation[] strongDependencyField;
        private DependencyInformation[] weakDependencyField;
        private ServerSideEquivalentTypeInformation[] serverSideEquivalentField;
        private byte idField;
        private string jsNamespaceField;
        private string typeNameField;
        private string inFileField;

        [XmlElement("StrongDependency")]
        public DependencyInformation[] StrongDependency
        {
            get { return this.strongDependencyField; }
            set { this.strongDependencyField = value; }
        }

        [XmlElement("WeakDependency")]
        public DependencyInformation[] WeakDependency
        {
            get { return this.weakDependencyField; }
            set { this.weakDependencyField = value; }
        }

        [XmlElement("ServerSideEquivalent")]
        public ServerSideEquivalentTypeInformation[] ServerSideEquivalent
        {
            get { return this.serverSideEquivalentField; }
            set { this.serverSideEquivalentField = value; }
        }

        [XmlAttribute]
        public byte id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        [XmlAttribute]
        public string jsNamespace
        {
            get { return this.jsNamespaceField; }
            set { this.jsNamespaceField = value; }
        }

        [XmlAttribute]
        public string typeName
        {
            get { return this.typeNameField; }
            set { this.typeNameField = value; }
        }

        [XmlAttribute]
        public string inFile
        {
            get { return this.inFileField; }
            set { this.inFileField = value; }
        }
    }

    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class DependencyInformation
    {
        private byte idField;

        [XmlAttribute]
        public byte id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }
    }

    [Serializable]
    [DesignerCategory("code")]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [DebuggerStepThrough]
    public class ServerSideEquivalentTypeInformation
    {
        private string typeField;
        private string converterField;

        [XmlAttribute]
        public string type
        {
            get { return this.typeField; }
            set { this.typeField = value; }
        }

        [XmlAttribute]
        public string converter
        {
            get { return this.converterField; }
            set { this.converterField = value; }
        }
    }
}
