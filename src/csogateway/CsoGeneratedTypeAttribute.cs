/*
 * Tags a class, struct, enum or interface with an optional client-side namespace, extension URL
 * and base-class setting; it can be applied at most once and is not inherited by derived types.
 */
using System;

namespace ca.veltania.csogateway
{
  [AttributeUsage(AttributeTargets.Class |
                  AttributeTargets.Struct |
                  AttributeTargets.Enum |
                  AttributeTargets.Interface,
                  AllowMultiple=false,
                  Inherited=false)]
  public class CsoGeneratedTypeAttribute : Attribute
  {
    private String clientSideNamespace;
    public String ClientSideNamespace
    {
      get { return this.clientSideNamespace; }
    }

    private String extensionUrl;
    public String ExtensionUrl
    {
      get { return this.extensionUrl; }
    }

    /// <summary>
    /// Nullable, so constructors without the Boolean argument leave it null, which is distinct from
    /// an explicit false.
    /// </summary>
    private Boolean? ignoreBaseClass;
    public Boolean? IgnoreBaseClass
    {
      get { return this.ignoreBaseClass; }
    }

    public CsoGeneratedTypeAttribute(String clientSideNamespace, String extensionUrl, Boolean ignoreBaseClass)
    {
      this.clientSideNamespace = clientSideNamespace;
      this.extensionUrl = extensionUrl;
      this.ignoreBaseClass = ignoreBaseClass;
    }
    
    /// <summary>
    /// Each constructor leaves the fields it does not take at null; this one, for example, leaves
    /// IgnoreBaseClass null.
    /// </summary>
    public CsoGeneratedTypeAttribute(String clientSideNamespace, String extensionUrl)
    {
      this.clientSideNamespace = clientSideNamespace;
      this.extensionUrl = extensionUrl;
    }

    public CsoGeneratedTypeAttribute(String clientSideNamespace)
    {
      this.clientSideNamespace = clientSideNamespace;
    }

    public CsoGeneratedTypeAttribute(Boolean ignoreBaseClass)
    {
      this.ignoreBaseClass = ignoreBaseClass;
    }

    public CsoGeneratedTypeAttribute()
    {
    }
  }
}
