/*
 * Maps the gateway's configuration section onto typed properties that read and write through
 * ConfigurationElement's string indexer. The section requires a client-side and a server-side
 * child element. The client-side element carries a default namespace, a base-class flag, three
 * precision-loss switches that ToClientSideMainConverter checks before writing 64-bit integers and
 * decimals, and two collections that pair a type name with a string. Lookups in those collections
 * match an entry's TypeFullName against either a Type's full name or its assembly-qualified name.
 */
using System;
using System.Web;
using System.Configuration;

namespace ca.veltania.csogateway.Configuration
{
  public sealed class CsoGatewayConfigSection : ConfigurationSection
  {
    [ConfigurationProperty("ToClientSideConfig", IsRequired=true)]
    public ToClientSideConfigElement ToClientSideConfig
    {
      get { return this["ToClientSideConfig"] as ToClientSideConfigElement; }
    }

    [ConfigurationProperty("ToServerSideConfig", IsRequired=true)]
    public ToServerSideConfigElement ToServerSideConfig
    {
      get { return this["ToServerSideConfig"] as ToServerSideConfigElement; }
    }
  }

  public class ToClientSideConfigElement : ConfigurationElement
  {
    [ConfigurationProperty("DefaultNamespace", DefaultValue="UserDefinedTypes", IsRequired=false)]
    public String DefaultNamespace
    {
      get { return this["DefaultNamespace"] as String; }
      set { this["DefaultNamespace"] = value; }
    }

    [ConfigurationProperty("IgnoreBaseClass", DefaultValue="false", IsRequired=false)]
    public Boolean IgnoreBaseClass
    {
      get { return (Boolean) this["IgnoreBaseClass"]; }
      set { this["IgnoreBaseClass"] = value; }
    }

    /// <summary>
    /// When true, RenderLongInteger throws for Int64 values beyond ±2^53 instead of writing them.
    /// The two switches below do the same for UInt64, and for decimals that change on a round trip
    /// through Double.
    /// </summary>
    [ConfigurationProperty("ExceptionOnPrecisionLossInt64", DefaultValue=true, IsRequired=false)]
    public Boolean ExceptionOnPrecisionLossInt64
    {
      get { return (Boolean) this["ExceptionOnPrecisionLossInt64"]; }
      set { this["ExceptionOnPrecisionLossInt64"] = value; }
    }

    [ConfigurationProperty("ExceptionOnPrecisionLossUInt64", DefaultValue=true, IsRequired=false)]
    public Boolean ExceptionOnPrecisionLossUInt64
    {
      get { return (Boolean) this["ExceptionOnPrecisionLossUInt64"]; }
      set { this["ExceptionOnPrecisionLossUInt64"] = value; }
    }

    [ConfigurationProperty("ExceptionOnPrecisionLossDecimal", DefaultValue=true, IsRequired=false)]
    public Boolean ExceptionOnPrecisionLossDecimal
    {
      get { return (Boolean) this["ExceptionOnPrecisionLossDecimal"]; }
      set { this["ExceptionOnPrecisionLossDecimal"] = value; }
    }

    /// <summary>
    /// The collection keeps its default collection type, so entries are written as add elements
    /// carrying TypeFullName and Value attributes.
    /// </summary>
    [ConfigurationProperty("ClientSideNamespaceOfTypes")]
    public TypeStringElementCollection ClientSideNamespaceOfTypes
    {
      get { return this["ClientSideNamespaceOfTypes"] as TypeStringElementCollection; }
    }

    [ConfigurationProperty("ExtensionUrls")]
    public TypeStringElementCollection ExtensionUrls
    {
      get { return this["ExtensionUrls"] as TypeStringElementCollection; }
    }
  }

  /// <summary>
  /// Declares no attributes, but the section marks it required, so the element must still be
  /// present even when empty.
  /// </summary>
  public class ToServerSideConfigElement : ConfigurationElement
  {
  }

  public class TypeStringElementCollection : ConfigurationElementCollection
  {
    public TypeStringElement this[int index]
    {
      get { return BaseGet(index) as TypeStringElement; }
      // Any entry already at index is removed first, so BaseAdd puts the new one in its place
      // rather than pushing the old one down.
      set
      {
        if (BaseGet(index) != null)
        {
          BaseRemoveAt(index);
        }
        BaseAdd(index, value);
      }
    }

    /// <summary>
    /// Unlike ValueForType, this can tell an entry whose Value is null apart from having no entry
    /// at all.
    /// </summary>
    public Boolean ContainsElementForType(Type aType)
    {
      var foundMatch = false;

      for (var ctr = 0; ctr < this.Count; ctr++)
      {
        if (this[ctr].TypeFullName == aType.FullName || this[ctr].TypeFullName == aType.AssemblyQualifiedName)
        {
          foundMatch = true;
          break;
        }
      }

      return foundMatch;
    }

    /// <summary>
    /// Returns the Value of the first matching entry, or null when no entry matches.
    /// </summary>
    public String ValueForType(Type aType)
    {
      String typeValue = null;

      for (var ctr = 0; ctr < this.Count; ctr++)
      {
        if (this[ctr].TypeFullName == aType.FullName || this[ctr].TypeFullName == aType.AssemblyQualifiedName)
        {
          typeValue = this[ctr].Value;
          break;
        }
      }

      return typeValue;
    }

    protected override ConfigurationElement CreateNewElement()
    {
      return new TypeStringElement();
    }

    /// <summary>
    /// Keys are TypeFullName exactly as written, so listing one type once by full name and once by
    /// assembly-qualified name gives two distinct keys.
    /// </summary>
    protected override Object GetElementKey(ConfigurationElement element)
    {
      return ((TypeStringElement) element).TypeFullName;
    }
  }

  public class TypeStringElement : ConfigurationElement
  {
    [ConfigurationProperty("TypeFullName")]
    public String TypeFullName
    {
      get { return this["TypeFullName"] as String; }
      set { this["TypeFullName"] = value; }
    }

    [ConfigurationProperty("Value")]
    public String Value
    {
      get { return this["Value"] as String; }
      set { this["Value"] = value; }
    }
  }
}
