using System;
using System.Collections.Generic;
using System.Reflection;

namespace ca.veltania.csogateway.Reflection
{
    /// <summary>
    /// Pairs a server-side Type with its client source code. DefinedProperties leaves out inherited
    /// properties; base-type properties are reached through the base type when LookupBaseType is
    /// set.
    /// </summary>
    class CsoGeneratedType : CsoType
    {
        Type serverSideType;
        string sourceCode;
        bool lookupBaseType;
        /// <summary>
        /// Null until assigned, unlike the dependency lists in CsoType, which start out empty.
        /// </summary>
        List<PropertyInfo> definedProperties;
        Uri extensionUrl;

        internal Type ServerSideType
        {
            get { return serverSideType; }
            set { serverSideType = value; }
        }

        internal string SourceCode
        {
            get { return sourceCode; }
            set { sourceCode = value; }
        }

        /// <summary>
        /// Indicates whether to lookup the base class (if this is a subclass) and include it
        /// in the server side dependency
        /// </summary>
        internal bool LookupBaseType
        {
            get { return lookupBaseType; }
            set { lookupBaseType = value; }
        }

        /// <summary>
        /// Properties of ServerSideType other than those inherited from base type
        /// </summary>
        internal List<PropertyInfo> DefinedProperties
        {
            get { return definedProperties; }
            set { definedProperties = value; }
        }

        internal Uri ExtensionUrl
        {
            get { return extensionUrl; }
            set { extensionUrl = value; }
        }
    }
}
