using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace ca.veltania.csogateway.Configuration
{
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class Library
    {
        private TypeInformation[] nativeTypesField;

        Dictionary<Type, TypeInformation> typeToCsoNativeTypeMapping;
        Dictionary<byte, TypeInformation> idToCsoNativeTypeMapping;
        Dictionary<Type, Type> typeToConverterMapping;

        [XmlArrayItem("Type", IsNullable = false)]
        public TypeInformation[] NativeTypes
        {
            get { return this.nativeTypesField; }
            set { this.nativeTypesField = value; }
        }

        internal TypeInformation getCsoNativeTypeInformation(Type aType)
        {
            if (aType.IsGenericType)
                return this.typeToCsoNativeTypeMapping[aType.GetGenericTypeDefinition()];
            else
                return this.typeToCsoNativeTypeMapping[aType];
        }

        internal TypeInformation getCsoNativeTypeInformation(byte id)
        {
            return this.idToCsoNativeTypeMapping[id];
        }

        internal Type getConverter(Type aType)
        {
            return this.typeToConverterMapping[aType];
        }

        internal void initializeExtendedFields()
        {
            if (this.typeToCsoNativeTypeMapping == null)
            {
                this.typeToCsoNativeTypeMapping = new Dictionary<Type, TypeInformation>();
                this.typeToConverterMapping = new Dictionary<Type, Type>();
                this.idToCsoNativeTypeMapping = new Dictionary<byte, TypeInformation>();

                for (int i = 0; i < this.nativeTypesField.Length; i++)
                {
                    if (nativeTypesField[i].ServerSideEquivalent != null)
                    {
                        for (int j = 0; j < nativeTypesField[i].ServerSideEquivalent.Length; j++)
                        {
                            this.typeToCsoNativeTypeMapping.Add(Type.GetType(nativeTypesField[i].ServerSideEquivalent[j].type, true), nativeTypesField[i]);
                            this.typeToConverterMapping.Add(Type.GetType(nativeTypesField[i].ServerSideEquivalent[j].type, true), Type.GetType(nativeTypesField[i].ServerSideEquivalent[j].converter));
                        }
                    }
                    this.idToCsoNativeTypeMapping.Add(nativeTypesField[i].id, nativeTypesField[i]);
                }
            }
        }
    }
}
