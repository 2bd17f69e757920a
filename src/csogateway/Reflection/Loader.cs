using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using ca.veltania.csogateway.Configuration;
using System.Text;
using System.Collections;
using System;
using System.Collections.Generic;

namespace ca.veltania.csogateway.Reflection
{
  /// <summary>
  /// The Loader class is where the main work is done. It loads and parses the native type strucutures
  /// from the CsoNativeTypes.xml file, generates the native type's script file information objects
  /// lazilly when the type is parsed for dependencies and also identify the appropriate converters
  /// and lazilly load them. It also generates the CsoGeneratedType objects from decorated 
  /// types and generates the javascript for it.
  /// </summary>
  internal static class Loader
  {
    // The main collection where all CsoTypes are stored and indexed. 
    private static readonly CsoTypeCollection allCsoTypes;

    // contains all the informations on the native types. 
    // These comes from the CsoNativeTypes.xml file and is parsed when the 
    // class is preloaded.
    private static ca.veltania.csogateway.Configuration.Library csoNativeTypesLibrary;

    // a reference to the assembly, used to extract resource streams.
    private static System.Reflection.Assembly csoGatewayAssembly;

    // list of the names of the resources embedded in the assembly
    private static string[] resourceNames;

    /// <summary>
    /// Static ctor. Initializing the CsoTypeCollection and then
    /// loading the native types information from the embbeded CsoNativeTypes.xml
    /// file. Also doing the minimal amount of init beore
    /// </summary>
    static Loader()
    {
      allCsoTypes = new CsoTypeCollection();

      // Resource names must be loaded before the native types, because getResourceStream searches
      // resourceNames to open CsoNativeTypes.xml.
      loadResourceNames();
      loadNativeTypes();
    }

    /// <summary>
    /// used by unit testing to force the reset of the Loader
    /// </summary>
    internal static void reset()
    {
      // Generated types are dropped along with the native ones, and they are rebuilt on demand by
      // createCsoGeneratedType after the native types reload.
      allCsoTypes.Clear();

      loadResourceNames();
      loadNativeTypes();
    }

    /// <summary>
    /// used managed to load all the resource names inside the
    /// tables of resource names.
    /// </summary>
    private static void loadResourceNames()
    {
      csoGatewayAssembly = Assembly.GetExecutingAssembly();
      resourceNames = csoGatewayAssembly.GetManifestResourceNames();
    }

    /// <summary>
    /// Reads the native types information from the
    /// CsoNativeTypes.xml file and parse the information
    /// to create the native types. the native types are added
    /// to the collection of CsoType.
    /// 
    /// Also : The information about all the files in containning native types
    /// are added, but the script file content is not loaded yet.
    /// The loading of the ressource file occurs lazilly as the
    /// collection of files is queried.
    /// </summary>
    private static void loadNativeTypes()
    {
      XmlSerializer serializer;

      try
      {
        // Failures while building the serializer are reported as NTL_000. Failures while
        // deserializing the stream below propagate as thrown.
        serializer = new XmlSerializer( typeof( ca.veltania.csogateway.Configuration.Library ) );
      }
      catch (Exception e)
      {
        throw new CsoGatewayError( ErrorMessage.NTL_000, e );
      }

      // we parse the native type library (CsoNativeTypes.xml)
      using (Stream stream = getResourceStream( "CsoNativeTypes.xml" ))
      {
        csoNativeTypesLibrary = serializer.Deserialize( stream ) as ca.veltania.csogateway.Configuration.Library;
      }

      // This runs once after deserialization and before the loop, whose getConverter and
      // getCsoNativeTypeInformation lookups go through this library.
      csoNativeTypesLibrary.initializeExtendedFields();

      CsoNativeType nativeType;

      // then fore each types define in the file
      foreach (TypeInformation info in csoNativeTypesLibrary.NativeTypes)
      {
        // we create a CsoNativeType 
        nativeType = new CsoNativeType();

        // with the name and namespace from the definition.
        nativeType.NamespaceName = info.jsNamespace;
        nativeType.TypeName = info.typeName;

        // we get the file information (but not the javascript code in it)
        nativeType.ScriptFileInfo = getScriptFileInfo( info, nativeType );

        // we get a list of equivalent server side type for the current javascript type
        nativeType.ServerSideTypes = getListOfEquivalentTypes( info );
        // we also map the converter for the type
        nativeType.ServerSideTypesToConverterMapping = getConverterMapping( nativeType );

        // then we add the strong dependency and weak dependency for the 
        // memebers of the current object
        createStrongDependencies( info, nativeType );
        createWeakDependencies( info, nativeType );

        // The type is marked complete before it is added, so mapsToCompletedCsoType accepts native
        // types immediately.
        nativeType.markAsComplete();

        // we then add the type in the collection of CsoTypes.
        allCsoTypes.addCsoNativeType( nativeType );
      }
    }

    /// <summary>
    /// Parses the script file information from the 
    /// Configuration.TypeInformation and inject the nativeType
    /// information.
    /// 
    /// Verify if the LibraryScriptFileInformation object already exist in the
    /// cache of scriptFileInformation. If not it adds it in the 
    /// cache and return the LibraryScriptFileInformation object.
    /// 
    /// Also add the nativeType to the list of contained types in the
    /// LibraryScriptFileInformation object
    /// </summary>
    /// <param name="info"></param>
    /// <param name="nativeType"></param>
    /// <returns ></returns>
    private static LibraryScriptFileInformation getScriptFileInfo( TypeInformation info, CsoNativeType nativeType )
    {
      // verify if the LibraryScriptFileInformation object already exist in the
      // cache of scriptFileInformation.
      LibraryScriptFileInformation temp = allCsoTypes.getScriptFileInfo( info.inFile );
      if (temp == null)
      {
        // if the file information doesn't exist , we create it
        temp = new LibraryScriptFileInformation( info.inFile );
        // and add it to the cache
        allCsoTypes.addScriptFileInfo( temp );
      }

      // adding the target as a containing type
      temp.addContainedType( nativeType );

      // return the file informatio.
      return temp;
    }

    /// <summary>
    /// Parse the Configuration.TypeInformation object and extract a 
    /// list of server side type that are equivalent to the native type 
    /// (ex : System.Int32 , System.Int16 -> javascript number)
    /// </summary>
    /// <param name="info"></param>
    /// <returns ></returns>
    private static List<Type> getListOfEquivalentTypes( TypeInformation info )
    {
      List<Type> returnValue;

      if (info.ServerSideEquivalent != null)
      {
        returnValue = new List<Type>( info.ServerSideEquivalent.Length );
        for (int i = 0; i < info.ServerSideEquivalent.Length; i++)
        {
          // With throwOnError true, a name that cannot be resolved throws instead of leaving a
          // null in the list. Names outside mscorlib and the executing assembly need assembly
          // qualification.
          returnValue.Add( Type.GetType( info.ServerSideEquivalent[ i ].type, true ) );
        }
      }
      else
      {
        // Returns an empty list, not null, when no equivalent is declared. This leaves the type
        // with no server-side mapping and an empty converter mapping.
        returnValue = new List<Type>( 0 );
      }

      return returnValue;
    }

    /// <summary>
    /// Get a list of the tyeps from the javascript type's list
    /// of equivalent server side types and map them 
    /// to the converter defined for the javascript type.
    /// </summary>
    /// <param name="nativeType"></param>
    /// <returns ></returns>
    private static Dictionary<Type, Type> getConverterMapping( CsoNativeType nativeType )
    {
      Dictionary<Type, Type> returnValue = new Dictionary<Type, Type>();
      for (int i = 0; i < nativeType.ServerSideTypes.Count; i++)
      {
        // Dictionary.Add throws if the same server type is listed twice for one native type.
        returnValue.Add( nativeType.ServerSideTypes[ i ], csoNativeTypesLibrary.getConverter( nativeType.ServerSideTypes[ i ] ) );
      }

      return returnValue;
    }

    /// <summary>
    /// Parses the Configuration.TypeInformation object to extract
    /// the strong dependencies of the javascript type and
    /// link the javascript CsoType with its server side 
    /// equivalent afterward.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="nativeType"></param>
    private static void createStrongDependencies( TypeInformation info, CsoNativeType nativeType )
    {

      if (info.StrongDependency != null)
      {
        TypeInformation temp;
        CsoType depType;
        // for each dependency
        foreach (DependencyInformation item in info.StrongDependency)
        {
          // get the name of the dependrnt type
          temp = csoNativeTypesLibrary.getCsoNativeTypeInformation( item.id );

          // verify if the dependant type is already added in the 
          // list of CsoType
          if (allCsoTypes[ string.Format( "{0}.{1}", temp.jsNamespace, temp.typeName ) ] == null)
          {
            // if the type is not already there, thorw an exception
            throw new CsoGatewayError( ErrorMessage.L_000, info.typeName, temp.jsNamespace, temp.typeName );
          }

          // get the type from the list of types
          depType = allCsoTypes[ string.Format( "{0}.{1}", temp.jsNamespace, temp.typeName ) ];

          // add it as a dependency
          nativeType.addStrongDependency( depType );
        }
      }
    }

    /// <summary>
    /// Parses the Configuration.TypeInformation object to extract
    /// the list of weak dependencies for the javascript type and
    /// link the javascript CsoType with its server side 
    /// equivalent afterward.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="nativeType"></param>
    private static void createWeakDependencies( TypeInformation info, CsoNativeType nativeType )
    {

      if (info.WeakDependency != null)
      {
        TypeInformation temp;
        CsoType depType;
        // for each dependency
        foreach (DependencyInformation item in info.WeakDependency)
        {
          // get the name of the dependrnt type
          temp = csoNativeTypesLibrary.getCsoNativeTypeInformation( item.id );

          // verify if the dependant type is already added in the 
          // list of CsoType
          if (allCsoTypes[ string.Format( "{0}.{1}", temp.jsNamespace, temp.typeName ) ] == null)
          {
            // if the type is not already there, thorw an exception
            throw new CsoGatewayError( ErrorMessage.L_000, info.typeName, temp.jsNamespace, temp.typeName );
          }

          // get the type from the list of types
          depType = allCsoTypes[ string.Format( "{0}.{1}", temp.jsNamespace, temp.typeName ) ];

          // add it as a dependency
          nativeType.addWeakDependency( depType );
        }
      }
    }

    /// <summary>
    /// Create a CsoGeneratedtype from a server type 
    /// that is a class or a valueType : struct.
    /// </summary>
    /// <remarks>
    /// This method must be threadsafe as all servers are providing
    /// concurrent requests to the server.
    /// </remarks>
    /// <param name="aType"></param>
    internal static void createCsoGeneratedType( Type aType )
    {
      // The outer check skips the lock once a type is complete. The inner check repeats the test
      // because another thread may have finished the same type while this one waited. The lock is
      // a Monitor, so the recursive calls below re-enter it on the same thread.
      if (!mapsToCompletedCsoType( aType ))
      {
        // make the method threadsage
        lock (allCsoTypes.SyncRoot)
        {
          // for concurrency issues, we must retest in the lock
          if (!mapsToCompletedCsoType( aType ))
          {
            // we then assert if the type is cso ready
            assertCsoReady( aType );

            // create the CsoGenerated type bolt ons.
            CsoGeneratedType csoGenType = new CsoGeneratedType();

            // set the informations that have already been determined when we attempted
            // the mapping.
            csoGenType.ServerSideType = aType;
            // Namespace and name are set before addCsoGeneratedType, because that call indexes the
            // type under FullTypeName and ServerSideType at add time.
            csoGenType.NamespaceName = getCsoGeneratedTypeNamespaceName( aType );
            csoGenType.TypeName = getCsoGeneratedTypeName( aType );
            csoGenType.LookupBaseType = !ignoreBaseTypeForType( aType );
            csoGenType.ExtensionUrl = getExtensionUrlForType( aType );

            // add the csoGenType type so it can be found. (prevent recursion)
            allCsoTypes.addCsoGeneratedType( csoGenType );

            // when a type is a class we need to parse more information
            if (aType.IsClass)
            {
              // if the type has a "base class" we must add create (if needed) a
              // the cso type for it.
              if (csoGenType.LookupBaseType)
              {
                // Only the first cso-ready ancestor is generated. Ancestors already mapped (native
                // or generated) and ancestors without the attribute are skipped, and the walk
                // continues past them.
                for (Type baseType = aType.BaseType; baseType != null; baseType = baseType.BaseType)
                {
                  if (isCsoReady( baseType ))
                  {
                    createCsoGeneratedType( baseType );
                    break;
                  }
                }
              }


              // we then parse the interfaces
              Type[] interfaces = aType.GetInterfaces();
              // and create each interface ( we do not care if they point to java side interfaces)
              for (int i = 0; i < interfaces.Length; i++)
              {
                if (isCsoReady( interfaces[i] ))
                {
                  createCsoGeneratedType( interfaces[ i ] );
                }
              }

              // if needed we also check the Consts in the class declaration
              FieldInfo[] fields = aType.GetFields( BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic );
              for (int i = 0; i < fields.Length; i++)
              {
                if (fields[ i ].IsLiteral)
                {
                  if (isCsoReady( fields[ i ].FieldType ))
                  {
                    createCsoGeneratedType( fields[ i ].FieldType );
                  }
                  else if (isNullableOfCsoReadyType( fields[ i ].FieldType ))
                  {
                    // Constant types are generated too, so that their values can be rendered in
                    // the class script.
                    createCsoGeneratedType( fields[ i ].FieldType.GetGenericArguments()[ 0 ] );
                  }
                }
              }

              // we also parse the public properties
              PropertyInfo[] properties = aType.GetProperties( BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.Instance );
              foreach (PropertyInfo property in properties)
              {
                // if it hasn't the Decorator ignore thre property.
                if (!isPropertyExcluded( property ))
                {
                  // we then analyse the type
                  MethodInfo getMethod = property.GetGetMethod();
                  if (getMethod != null)
                  {
                    // The getter's return type is the property type. Nullable wrappers are
                    // unwrapped so that the underlying cso-ready type is what gets generated.
                    Type propertyReturnType = getMethod.ReturnParameter.ParameterType;
                    // directly create the generated type
                    // if the property type is cso ready
                    if (isCsoReady( propertyReturnType ))
                    {
                      createCsoGeneratedType( propertyReturnType );
                    }
                    else if (isNullableOfCsoReadyType( propertyReturnType ))
                    {
                      createCsoGeneratedType( propertyReturnType.GetGenericArguments()[ 0 ] );
                    }
                  }
                }
              }

              // generate before resolving dependency so the Source code is defined before
              // the Dependeny resolution since the dependency resolution will
              // call the finalizeDependency which depends on the SourceCode property
              createCsoGeneratedClassSourceCode( csoGenType );
              resolveCsoGeneratedTypeDependencies( csoGenType );

              // Marking the type complete last means other threads' outer checks keep failing
              // until its source code and dependencies are in place.
              csoGenType.markAsComplete();
            }
            else if (aType.IsValueType && !aType.IsEnum && !aType.IsPrimitive)
            {
              // we then parse the interfaces
              Type[] interfaces = aType.GetInterfaces();
              // and create each interface ( we do not care if they point to java side interfaces)
              for (int i = 0; i < interfaces.Length; i++)
              {
                if (isCsoReady( interfaces[i] ))
                {
                  createCsoGeneratedType( interfaces[ i ] );
                }
              }

              // we also parse the public properties
              PropertyInfo[] properties = aType.GetProperties( BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.Instance );
              foreach (PropertyInfo property in properties)
              {
                // if it hasn't the Decorator ignore thre property.
                if (!isPropertyExcluded( property ))
                {
                  // we then analyse the type
                  MethodInfo getMethod = property.GetGetMethod();
                  if (getMethod != null)
                  {
                    Type propertyReturnType = getMethod.ReturnParameter.ParameterType;
                    // directly create the generated type
                    // if the property type is cso ready
                    if (isCsoReady( propertyReturnType ))
                    {
                      createCsoGeneratedType( propertyReturnType );
                    }
                    else if (isNullableOfCsoReadyType( propertyReturnType ))
                    {
                      createCsoGeneratedType( propertyReturnType.GetGenericArguments()[ 0 ] );
                    }
                  }
                }
              }

              // generate before resolving dependency so the Source code is defined before
              // the Dependeny resolution since the dependency resolution will
              // call the finalizeDependency which depends on the SourceCode property
              createCsoGeneratedStructSourceCode( csoGenType );
              resolveCsoGeneratedTypeDependencies( csoGenType );

              csoGenType.markAsComplete();
            }
            else if (aType.IsInterface)
            {
              // Interfaces and enums have no dependencies to resolve, so they are marked complete
              // right after their script is built.
              createCsoGeneratedInterfaceSourceCode( csoGenType );

              csoGenType.markAsComplete();
            }
            else if (aType.IsEnum)
            {
              createCsoGeneratedEnumSourceCode( csoGenType );

              csoGenType.markAsComplete();
            }
          }
        }
      }
    }

    /// <summary>
    /// Gets the namespace name from the attribute if defined
    /// or return the default namespace from the configuration.
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    private static string getCsoGeneratedTypeNamespaceName( Type aType )
    {
      string returnValue = null;

      // The attribute is read with inherit false, so a namespace declared on a base class does not
      // carry over. Precedence is attribute, then the per-type configuration, then the configured
      // default.
      object[] tempObj = aType.GetCustomAttributes( typeof( CsoGeneratedTypeAttribute ), false );
      CsoGeneratedTypeAttribute attrib = null;
      if (tempObj.Length > 0)
      {
        attrib = (CsoGeneratedTypeAttribute) aType.GetCustomAttributes( typeof( CsoGeneratedTypeAttribute ), false )[ 0 ];
      }

      // if the namespace is specified in the Attribute use it
      if (attrib != null && !string.IsNullOrEmpty( attrib.ClientSideNamespace ))
      {
        returnValue = attrib.ClientSideNamespace;
      }
      else
        // otherwise use the one defined in the configuration expressed as
        // per-type mapping
        if (ConfigurationProxy.Instance.CsoGatewayConfig.ToClientSideConfig.ClientSideNamespaceOfTypes.ContainsElementForType( aType ))
        {
          returnValue = ConfigurationProxy.Instance.CsoGatewayConfig.ToClientSideConfig.ClientSideNamespaceOfTypes.ValueForType( aType );
        }
        else
        // or the default one if none is specified.
        {
          returnValue = ConfigurationProxy.Instance.CsoGatewayConfig.ToClientSideConfig.DefaultNamespace;
        }

      return returnValue;
    }

    /// <summary>
    /// By default the name is unmodified.
    /// </summary>
    private static string getCsoGeneratedTypeName( Type aType )
    {
      return aType.Name;
    }

    /// <summary>
    /// Verify for structs that always return true
    /// or for classes, if the Decorator class indicate
    /// to ignore the base type .
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    private static bool ignoreBaseTypeForType( Type aType )
    {
      bool returnValue = false;

      if (aType.IsClass)
      {
        object[] objs = aType.GetCustomAttributes( typeof( CsoGeneratedTypeAttribute ), false );
        if (objs.Length > 0)
        {
          CsoGeneratedTypeAttribute attrib = objs[ 0 ] as CsoGeneratedTypeAttribute;
          // An IgnoreBaseClass value on the attribute wins. When it is left null, the configured
          // default applies. Classes without the attribute always keep their base, and every
          // non-class type reports true.
          returnValue = attrib.IgnoreBaseClass.HasValue ? attrib.IgnoreBaseClass.Value : ConfigurationProxy.Instance.CsoGatewayConfig.ToClientSideConfig.IgnoreBaseClass;
        }
        else
        {
          returnValue = false;
        }
      }
      else
      {
        returnValue = true;
      }

      return returnValue;
    }

    /// <summary>
    /// Wrapper for getting the extension url for the target type
    /// from the attribute if defined or the configuration default
    /// if not.
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    private static Uri getExtensionUrlForType( Type aType )
    {
      Uri returnValue = null;
      if (aType.IsClass || (aType.IsValueType && !aType.IsEnum && !aType.IsPrimitive))
      {
        CsoGeneratedTypeAttribute attrib = (CsoGeneratedTypeAttribute) aType.GetCustomAttributes( typeof( CsoGeneratedTypeAttribute ), false )[ 0 ];
        if (!string.IsNullOrEmpty( attrib.ExtensionUrl ))
        {
          // RelativeOrAbsolute accepts both a path such as "ext/person.js" and a full URL.
          // Interfaces and enums always return null.
          returnValue = new Uri( attrib.ExtensionUrl, UriKind.RelativeOrAbsolute );
        }
        else
          if (ConfigurationProxy.Instance.CsoGatewayConfig.ToClientSideConfig.ExtensionUrls.ContainsElementForType( aType ))
        {
          returnValue = new Uri( ConfigurationProxy.Instance.CsoGatewayConfig.ToClientSideConfig.ExtensionUrls.ValueForType( aType ), UriKind.RelativeOrAbsolute );
        }
      }
      return returnValue;
    }

    /// <summary>
    /// Builds the client script for a a class
    /// </summary>
    /// <param name="csoGenType"></param>
    private static void createCsoGeneratedClassSourceCode( CsoGeneratedType csoGenType )
    {
      StringBuilder builder = new StringBuilder();

      // get the constants for the class
      List<FieldInfo> constFields = getConstFields( csoGenType.ServerSideType );
      List<PropertyInfo> definedProperties;
      List<PropertyInfo> localProperties;
      List<PropertyInfo> baseTypeProperties;

      // Collect classes properties
      if (csoGenType.LookupBaseType)
      {
        // Recursively, all properties inherited from
        // all bases classes are gathered.
        definedProperties = getClassProperties( csoGenType.ServerSideType, csoGenType.ServerSideType, true );
        // Scan provided type with no inheritance in order
        // to identify properties of this type
        localProperties = getClassProperties( csoGenType.ServerSideType, csoGenType.ServerSideType, false );
        // The substraction of local properties from the defined properties yields the base
        // properties
        baseTypeProperties = definedProperties.GetRange( localProperties.Count, definedProperties.Count - localProperties.Count );
      }
      else
      {
        definedProperties = getClassProperties( csoGenType.ServerSideType, csoGenType.ServerSideType, false );
        localProperties = definedProperties;
        baseTypeProperties = new List<PropertyInfo>();
      }

      // get the properties that should be used for the hashing if any
      List<PropertyInfo> hashSources = getHashSources( definedProperties );

      // used the retreived informations to generate the string elements.
      string namespaceName = getCsoGeneratedTypeNamespaceName( csoGenType.ServerSideType );

      string paramString = createParamString( definedProperties );
      string baseTypeParamString = createParamString( baseTypeProperties );

      // generate the string builder.
      // - header
      builder.AppendLine( "// ****************************************" );
      builder.AppendLine( string.Format( "// CSO Gateway version {0}", csoGatewayAssembly.GetName().Version.ToString() ) );
      builder.AppendLine( "// Copyright (C) 2010 John Sample" );
      builder.AppendLine( "// http://csogateway.example" );
      builder.AppendLine( "// http://www.csogateway.example" );
      builder.AppendLine( "// ****************************************" );
      builder.AppendLine( string.Format( "// class {0}.{1}", namespaceName, csoGenType.ServerSideType.Name ) );
      builder.AppendLine( string.Format( "// dynamically generated from class: \"{0}\"", csoGenType.ServerSideType.AssemblyQualifiedName ) );
      builder.AppendLine( "// ****************************************" );

      builder.AppendLine();

      // adding the namespace registration ( still needed for extensions and first item )
      builder.AppendLine();
      builder.AppendLine( "Type.registerNamespace('" + namespaceName + "');" );
      builder.AppendLine();

      // Constructors

      // render the ctor
      builder.AppendLine( string.Format( "{0}.{1} = function {3}${1}({2})", namespaceName, csoGenType.ServerSideType.Name, paramString, namespaceName.Replace( '.', '$' ) ) );
      builder.AppendLine( "{" );
      if (baseTypeProperties.Count > 0)
      {
        builder.AppendLine( string.Format( "  {0}.{1}.initializeBase(this, [{2}]);", namespaceName, csoGenType.ServerSideType.Name, baseTypeParamString ) );
        builder.AppendLine();
      }
      foreach (PropertyInfo property in localProperties)
      {
        // Only properties declared at this level are stored in the constructor. Base values go
        // through initializeBase in base-property order, so the base script's parameter order must
        // match baseTypeProperties.
        builder.AppendLine( string.Format( "  this._{0} = {0};", property.Name ) );
      }
      builder.AppendLine( "}" );
      builder.AppendLine();

      // Constants
      foreach (FieldInfo fieldInfo in constFields)
      {
        builder.Append( string.Format( "{0}.{1}.{2} = ", namespaceName, csoGenType.ServerSideType.Name, fieldInfo.Name ) );
        // GetValue(null) is valid here because const fields are static. The value is rendered by
        // the client-side converter rather than formatted as text.
        ToClientSideMainConverter.RenderCsoCompatibleObject( fieldInfo.GetValue( null ), builder );
        builder.AppendLine( ";" );
      }
      if (constFields.Count > 0)
      {
        builder.AppendLine();
      }

      // Adding accessors and mutators
      foreach (PropertyInfo property in localProperties)
      {
        builder.AppendLine( "// " + property.Name + " property" );

        builder.AppendLine( string.Format( "{0}.{1}.prototype.get_{2} = function {3}${1}$get_{2}()", namespaceName, csoGenType.ServerSideType.Name, property.Name, namespaceName.Replace( '.', '$' ) ) );
        builder.AppendLine( "{" );
        builder.AppendLine( "  return this._" + property.Name + ";" );
        builder.AppendLine( "}" );

        builder.AppendLine( string.Format( "{0}.{1}.prototype.set_{2} = function {3}${1}$set_{2}(value)", namespaceName, csoGenType.ServerSideType.Name, property.Name, namespaceName.Replace( '.', '$' ) ) );
        builder.AppendLine( "{" );
        builder.AppendLine( "  this._" + property.Name + " = value;" );
        builder.AppendLine( "}" );

        builder.AppendLine();
      }

      // Ceate hash source
      if (hashSources.Count > 1)
      {
        builder.AppendLine( "// Hash sources" );
        builder.AppendLine( string.Format( "{0}.{1}.prototype.getCsoHashSource = function {2}${1}$getCsoHashSource()", namespaceName, csoGenType.ServerSideType.Name, namespaceName.Replace( '.', '$' ) ) );
        builder.AppendLine( "{" );
        builder.AppendLine( "  return new Array(" );
        for (int i = 0; i < hashSources.Count; i++)
        {
          builder.AppendLine( "    this._" + hashSources[ i ].Name + ( i == hashSources.Count - 1 ? string.Empty : "," ) );
        }
        builder.AppendLine( "  );" );
        builder.AppendLine( "}" );
      }
      else if (hashSources.Count == 1)
      {
        builder.AppendLine( "// Hash sources" );
        builder.AppendLine( string.Format( "{0}.{1}.prototype.getCsoHashSource = function {2}${1}$getCsoHashSource()", namespaceName, csoGenType.ServerSideType.Name, namespaceName.Replace( '.', '$' ) ) );
        builder.AppendLine( "{" );
        // A single hash source is placed with an explicit index because the script's new Array(n)
        // with one numeric argument would create an empty array of length n instead of a
        // one-element array.
        builder.AppendLine( "  var x = new Array();" );
        builder.AppendLine( "  x[0]= this._" + hashSources[ 0 ].Name + ";" );
        builder.AppendLine( "  return x;" );
        builder.AppendLine( "}" );
      }

      // Regsitring
      builder.AppendLine( string.Format( "{0}.{1}.registerClass('{0}.{1}', {2}{3}{4});", namespaceName, csoGenType.ServerSideType.Name, getCsoGeneratedTypeBaseClassFullName( csoGenType.ServerSideType, csoGenType.LookupBaseType ), getFunctionalInterfaces( true/*class does not have the dispose method as it cannot be defined*/, hashSources.Count > 0 ), getImplementedCsoInterfaces( csoGenType ) ) );

      // Finishing the building
      csoGenType.DefinedProperties = definedProperties;
      csoGenType.SourceCode = builder.ToString();
    }


    /// <summary>
    /// Builds the client script for a a struct
    /// </summary>
    /// <param name="csoGenType"></param>
    private static void createCsoGeneratedStructSourceCode( CsoGeneratedType csoGenType )
    {
      StringBuilder builder = new StringBuilder();

      // get the constants for the class
      List<FieldInfo> constFields = getConstFields( csoGenType.ServerSideType );

      // get the properties for the class
      List<PropertyInfo> definedProperties = getStructProperties( csoGenType.ServerSideType, csoGenType.ServerSideType );

      // get the properties that should be used for the hashing if any
      List<PropertyInfo> hashSources = getHashSources( definedProperties );

      // used the retreived informations to generate the string elements.
      string namespaceName = getCsoGeneratedTypeNamespaceName( csoGenType.ServerSideType );

      string paramString = createParamString( definedProperties );

      // generate the string builder.
      // - header
      builder.AppendLine( "// ****************************************" );
      builder.AppendLine( string.Format( "// CSO Gateway version {0}", csoGatewayAssembly.GetName().Version.ToString() ) );
      builder.AppendLine( "// Copyright (C) 2010 John Sample" );
      builder.AppendLine( "// http://csogateway.example" );
      builder.AppendLine( "// http://www.csogateway.example" );
      builder.AppendLine( "// ****************************************" );
      builder.AppendLine( string.Format( "// class {0}.{1}", namespaceName, csoGenType.ServerSideType.Name ) );
      builder.AppendLine( string.Format( "// dynamically generated from struct: \"{0}\"", csoGenType.ServerSideType.AssemblyQualifiedName ) );
      builder.AppendLine( "// ****************************************" );

      builder.AppendLine();

      // adding the namespace registration ( still needed for extensions and first item )
      builder.AppendLine();
      // The leading spaces are part of the emitted script text and do not affect how it runs.
      builder.AppendLine( "  Type.registerNamespace('" + namespaceName + "');" );
      builder.AppendLine();


      // Constructors

      // render the ctor
      builder.AppendLine( string.Format( "{0}.{1} = function {3}${1}({2})", namespaceName, csoGenType.ServerSideType.Name, paramString, namespaceName.Replace( '.', '$' ) ) );
      builder.AppendLine( "{" );
      // A struct has no base chain, so every property is assigned in its own constructor.
      foreach (PropertyInfo property in definedProperties)
      {
        builder.AppendLine( string.Format( "  this._{0} = {0};", property.Name ) );
      }
      builder.AppendLine( "}" );
      builder.AppendLine();

      // Constants
      foreach (FieldInfo fieldInfo in constFields)
      {
        builder.Append( string.Format( "{0}.{1}.{2} = ", namespaceName, csoGenType.ServerSideType.Name, fieldInfo.Name ) );
        ToClientSideMainConverter.RenderCsoCompatibleObject( fieldInfo.GetValue( null ), builder );
        builder.AppendLine( ";" );
      }
      if (constFields.Count > 0)
      {
        builder.AppendLine();
      }

      // Adding accessors and mutators
      foreach (PropertyInfo property in definedProperties)
      {
        builder.AppendLine( "// " + property.Name + " property" );

        builder.AppendLine( string.Format( "{0}.{1}.prototype.get_{2} = function {3}${1}$get_{2}()", namespaceName, csoGenType.ServerSideType.Name, property.Name, namespaceName.Replace( '.', '$' ) ) );
        builder.AppendLine( "{" );
        builder.AppendLine( "  return this._" + property.Name + ";" );
        builder.AppendLine( "}" );

        builder.AppendLine( string.Format( "{0}.{1}.prototype.set_{2} = function {3}${1}$set_{2}(value)", namespaceName, csoGenType.ServerSideType.Name, property.Name, namespaceName.Replace( '.', '$' ) ) );
        builder.AppendLine( "{" );
        builder.AppendLine( "  this._" + property.Name + " = value;" );
        builder.AppendLine( "}" );

        builder.AppendLine();
      }

      // Ceate hash source
      if (hashSources.Count > 1)
      {
        builder.AppendLine( "// Hash sources" );
        builder.AppendLine( string.Format( "{0}.{1}.prototype.getCsoHashSource = function {2}${1}$getCsoHashSource()", namespaceName, csoGenType.ServerSideType.Name, namespaceName.Replace( '.', '$' ) ) );
        builder.AppendLine( "{" );
        builder.AppendLine( "  return new Array(" );
        for (int i = 0; i < hashSources.Count; i++)
        {
          builder.AppendLine( "    this._" + hashSources[ i ].Name + ( i == hashSources.Count - 1 ? string.Empty : "," ) );
        }
        builder.AppendLine( "  );" );
        builder.AppendLine( "}" );
      }
      else if (hashSources.Count == 1)
      {
        builder.AppendLine( "// Hash sources" );
        builder.AppendLine( string.Format( "{0}.{1}.prototype.getCsoHashSource = function {2}${1}$getCsoHashSource()", namespaceName, csoGenType.ServerSideType.Name, namespaceName.Replace( '.', '$' ) ) );
        builder.AppendLine( "{" );
        builder.AppendLine( "  var x = new Array();" );
        builder.AppendLine( "  x[0]= this._" + hashSources[ 0 ].Name + ";" );
        builder.AppendLine( "  return x;" );
        builder.AppendLine( "}" );
      }

      // Regsitring
      builder.AppendLine( string.Format( "{0}.{1}.registerClass('{0}.{1}', {2}{3}{4});", namespaceName, csoGenType.ServerSideType.Name, getCsoGeneratedTypeBaseClassFullName( csoGenType.ServerSideType, false ), getFunctionalInterfaces( true/*class does not have the dispose method as it cannot be defined*/, hashSources.Count > 0 ), getImplementedCsoInterfaces( csoGenType ) ) );

      // Finishing the building
      csoGenType.DefinedProperties = definedProperties;
      csoGenType.SourceCode = builder.ToString();
    }

    /// <summary>
    /// Extract the constants from the class
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    private static List<FieldInfo> getConstFields( Type aType )
    {
      List<FieldInfo> returnValue = new List<FieldInfo>();

      if (aType != null)
      {
        FieldInfo[] fields = aType.GetFields( BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic );
        for (int i = 0; i < fields.Length; i++)
        {
          // Constants of a type that cannot be sent to the client are dropped silently, whereas
          // incompatible properties throw TM_002.
          if (fields[ i ].IsLiteral && isCsoCompatible( fields[ i ].FieldType ))
            returnValue.Add( fields[ i ] );
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Extract the properties of a class from the server side type.
    /// Because the Reflection is used recursively on the base type this
    /// will actually always be the exact same list (as ouliner suggests).
    /// This would be useful if someone wants to extract properties in an
    /// extension method that would be used *only* for base calls..
    /// Not a typical usecase on the client either.
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    private static List<PropertyInfo> getClassProperties( Type aType, Type targetType, bool includeBaseClasses )
    {
      List<PropertyInfo> returnValue = new List<PropertyInfo>();
      if (aType != null)
      {
        PropertyInfo[] properties = aType.GetProperties( BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance );
        foreach (PropertyInfo property in properties)
        {
          // exclude filtered properties
          if (!isPropertyExcluded( property ))
          {
            // Control getter
            MethodInfo getMethodInfo = property.GetGetMethod();
            // Properties without a public getter are skipped, since there is nothing to read for
            // the client.
            if (getMethodInfo != null)
            {
              // The getter must return a CSO, generated CSO or a string or primitive or array  
              if (!isPropertyCsoCompatible( getMethodInfo ))
              {
                // Every public getter that is not excluded must return a type the client can hold.
                // A single incompatible property stops generation of the whole type.
                throw new CsoGatewayException( ExceptionMessage.TM_002, aType.FullName, getMethodInfo.Name, getMethodInfo.ReturnParameter.ParameterType.FullName );
              }

              // do not include properties that are overwritten in
              // derieved classes. that is: there exist a property of the same
              // name and same type in a derived class.
              bool isTopMost = isPropertyTopMost( property );


              //  Prevent redefinition of the same property of a sub class.
              if (isTopMost)
              {
                // Virtual Handling
                if (getMethodInfo.IsVirtual)
                {
                  bool overriden = false;
                  // Search if the property was virtually overriden in a sub class
                  // If it is the case, the overriding property is returned.
                  Type currentType = targetType;
                  PropertyInfo overridingPropertyInfo = null;
                  // The walk runs from the most derived type (targetType) down to, but not
                  // including, the declaring type. The first redeclaration that has a public
                  // getter replaces the base PropertyInfo, so the emitted property is the
                  // override.
                  while (currentType != null && currentType != aType)
                  {
                    overridingPropertyInfo = currentType.GetProperty( property.Name, BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance );
                    if (overridingPropertyInfo != null
                      && overridingPropertyInfo.GetGetMethod( false ) != null)
                    {
                      overriden = true;
                      break;
                    }
                    currentType = currentType.BaseType;
                  }

                  // If there is no overriding virtual property the property of the current
                  // class will be returned. This will actuallty pick the overidden virtual 
                  // property of the base class.
                  if (overriden)
                  {
                    returnValue.Add( overridingPropertyInfo );
                  }
                  else
                  {
                    returnValue.Add( property );
                  }
                }
                // New Handling
                else
                {
                  bool overriden = false;
                  Type currentType = targetType;
                  PropertyInfo overridingPropertyInfo = null;
                  // Unlike the virtual branch, a hiding redeclaration marked with
                  // CsoPropertyExclude does not replace the base property. The search continues
                  // toward the base instead.
                  while (currentType != null && currentType != aType)
                  {
                    overridingPropertyInfo = currentType.GetProperty( property.Name, BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance );
                    if (overridingPropertyInfo != null
                      && overridingPropertyInfo.GetGetMethod( false ) != null
                      && !isPropertyExcluded( overridingPropertyInfo ))
                    {
                      overriden = true;
                      break;
                    }
                    currentType = currentType.BaseType;
                  }

                  if (overriden)
                  {
                    returnValue.Add( overridingPropertyInfo );
                  }
                  else
                  {
                    returnValue.Add( property );
                  }

                  // on purpose the property defined in the class will override the 
                  // previously defined one ( even if the previously defined property
                  // is considered virtual ..). This is intented as the .Net compiler
                  // does give a warning indicating that the new property definition
                  // is hidding the previous one.
                }
              }
            }
          }
        }

        // a flag telling that by default a type was created "without" a base type. this
        // is used for List<> since it contains an array but cannot dervie from Array. the
        // array is included for serialization purpose.
        if (!ignoreBaseTypeForType( aType ))
        {
          // if we want to include the properties of the base classes, do so
          if (includeBaseClasses && !ignoreBaseTypeForType( aType ))
          {
            returnValue.AddRange( getClassProperties( aType.BaseType, targetType, true ) );
          }
          else
            // otherwise determine if the base type or any of its base type are mapped
            // to a CsoGeneratedType. We include the properties of the base type
            // because his properties will be inaccessible otherwise in the javascript
            // class.
            if (aType.BaseType != null && !mapsToCsoGeneratedType( aType.BaseType ))
            {
              // recursively search for a valid base class
              returnValue.AddRange( getClassProperties( aType.BaseType, targetType, false ) );
            }
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Returns the properties of a struct from the server side type.
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    private static List<PropertyInfo> getStructProperties( Type aType, Type targetType )
    {
      List<PropertyInfo> returnValue = new List<PropertyInfo>();
      if (aType != null)
      {
        PropertyInfo[] properties = aType.GetProperties( BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance );
        foreach (PropertyInfo property in properties)
        {
          // exclude filtered properties
          if (property.GetCustomAttributes( typeof( CsoPropertyExcludeAttribute ), false ).Length == 0)
          {
            // Control getter
            MethodInfo getMethodInfo = property.GetGetMethod();
            if (getMethodInfo != null)
            {
              // The getter must return a CSO, generated CSO or a string or primitive or array  
              if (!isPropertyCsoCompatible( getMethodInfo ))
              {
                throw new CsoGatewayException( ExceptionMessage.TM_002, aType.FullName, getMethodInfo.Name, getMethodInfo.ReturnParameter.ParameterType.FullName );
              }

              // Struct properties are taken in declaration order as reflection returns them, and
              // that order becomes the constructor parameter order.
              returnValue.Add( property );
            }
          }
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Return a sub collection of the input collection where
    /// the decorator CsoHashSourceAttribute is defined.
    /// As multiple options are provided when generating the Gateway Type
    /// the simple way of scanning the original collection of properties
    /// is not applicable.
    /// </summary>
    /// <param name="definedProperties"></param>
    /// <returns></returns>
    private static List<PropertyInfo> getHashSources( List<PropertyInfo> definedProperties )
    {
      List<PropertyInfo> returnValue = new List<PropertyInfo>();
      foreach (PropertyInfo property in definedProperties)
      {
        // Attribute.GetCustomAttributes is used here instead of property.GetCustomAttributes,
        // because the latter ignores the inherit flag for properties. This way a CsoHashSource
        // marker on a base declaration still counts for an overriding property.
        if (Attribute.GetCustomAttributes( property, typeof( CsoHashSourceAttribute ), true ).Length > 0)
        {
          returnValue.Add( property );
        }
      }
      return returnValue;
    }

    /// <summary>
    /// Verify if the property (this will verify the base properties)
    /// is decorated with the CsoPropertyExludeAttribute
    /// </summary>
    /// <param name="propInfo"></param>
    /// <returns></returns>
    private static bool isPropertyExcluded( PropertyInfo propInfo )
    {
      bool returnValue = false;
      Type currentType = propInfo.DeclaringType;

      // It should at worst find the decorator in the property definition
      // itself... If it is not the case it will search in the previous
      // definitions
      while (currentType != null)
      {
        PropertyInfo tp = currentType.GetProperty( propInfo.Name, BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance );
        if (tp != null && tp.GetGetMethod() != null && tp.GetCustomAttributes( typeof( CsoPropertyExcludeAttribute ), false ).Length > 0)
        {
          returnValue = true;
          break;
        }

        if (currentType.IsClass && !ignoreBaseTypeForType( currentType ))
        {
          currentType = currentType.BaseType;
        }
        else
        {
          currentType = null;
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Determine if the property is a topmost property, i.e.
    /// is not overriden in a sublass.
    /// The base class will not be create a new property, it will reuse
    /// the parent's property definition.
    /// </summary>
    /// <param name="propInfo"></param>
    /// <returns></returns>
    private static bool isPropertyTopMost( PropertyInfo propInfo )
    {
      bool returnValue = true;

      Type currentType = propInfo.DeclaringType;
      PropertyInfo candidate = null;
      // A property's declaring type is never null, so the loop can read BaseType immediately. The
      // loop ends below System.Object.
      while (currentType.BaseType != null)
      {
        // The climb stops at a generated type that does not look up its base, so declarations
        // above it cannot hide this property. The cast holds because mapsToCsoGeneratedType has
        // just confirmed the entry's kind.
        if (mapsToCsoGeneratedType( currentType ) && !( (CsoGeneratedType) allCsoTypes[ currentType ] ).LookupBaseType)
        {
          break;
        }

        currentType = currentType.BaseType;
        candidate = currentType.GetProperty( propInfo.Name, BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance );
        // Finding an ancestor declaration that is not excluded means this property is not the
        // topmost one. An excluded ancestor declaration does not count.
        if (candidate != null && !isPropertyExcluded( candidate ))
        {
          returnValue = false;
          break;
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Verify the return type of the property getter.
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    private static bool isPropertyCsoCompatible( MethodInfo info )
    {
      return isCsoCompatible( info.ReturnParameter.ParameterType );
    }

    /// <summary>
    /// Craete the arguments string for the constructor
    /// </summary>
    /// <param name="properties"></param>
    /// <returns></returns>
    private static string createParamString( List<PropertyInfo> properties )
    {
      string[] names = new string[ properties.Count ];
      for (int i = 0; i < properties.Count; i++)
      {
        names[ i ] = properties[ i ].Name;
      }
      // An empty list gives an empty string, which leaves the constructor without parameters.
      return string.Join( ", ", names );
    }

    /// <summary>
    /// By default, there is no base type to derive from, or if
    /// indicated there not base type for the clas is defined.
    /// Otherwise, find the closest parent class that is Cso generated
    /// and return the standardized class name.
    /// </summary>
    /// <remarks>
    /// this implementaion will not handle native type as it isn't needed
    /// because CsoNativeType cannot have base type and inheritence (mostly plugged system data types)
    /// </remarks>
    /// <param name="type"></param>
    /// <returns></returns>
    private static string getCsoGeneratedTypeBaseClassFullName( Type type, bool lookupServerSideBaseType )
    {
      string returnValue = string.Empty;
      if (type.IsClass || (type.IsValueType && !type.IsEnum && !type.IsPrimitive))
      {
        if (lookupServerSideBaseType)
        {
          // for a class type, loolup up the closest parent class
          // that has the CsoGeneratedType attribute
          Type baseType = type.BaseType;
          // The nearest ancestor carrying the attribute directly is used, with its namespace
          // resolved by the same rules as any generated type. If none is found, the result is
          // "CsoGateway.System.CsoGenerated". Interfaces and enums throw TM_000.
          while (baseType != null)
          {
            object[] attributes = baseType.GetCustomAttributes( typeof( CsoGeneratedTypeAttribute ), false );
            if (attributes.Length > 0)
            {
              // the base type will be the type name prefixed by the namespace defined in the
              // value of ClientSideNamespace or the default one in case of non defined
              returnValue = getCsoGeneratedTypeNamespaceName( baseType ) + "." + baseType.Name;
              break;
            }
            baseType = baseType.BaseType;
          }
        }

        // if there isn't parent a base class the base generated class is
        // returned
        if (string.IsNullOrEmpty( returnValue ))
        {
          returnValue = "CsoGateway.System.CsoGenerated";
        }
      }
      else
      {
        throw new CsoGatewayError( ErrorMessage.TM_000, type.FullName );
      }

      return returnValue;
    }

    /// <summary>
    /// Building the script for the interfaces supported
    /// by the bolt on's class.
    /// </summary>
    /// <param name="implementsDisposable"></param>
    /// <param name="implementsHashProvider"></param>
    /// <returns></returns>
    private static string getFunctionalInterfaces( bool implementsDisposable, bool implementsHashProvider )
    {
      string returnValue = string.Empty;
      if (implementsDisposable)
      {
        returnValue += ", Sys.IDisposable";
      }
      if (implementsHashProvider)
      {
        returnValue += ", CsoGateway.Collections.ICsoHashProvider";
      }
      return returnValue;
    }

    /// <summary>
    /// Building the script for the inteferfaces 
    /// /// supported user defined interfaces.
    /// </summary>
    /// <param name="csoGenType"></param>
    /// <returns></returns>
    private static string getImplementedCsoInterfaces( CsoGeneratedType csoGenType )
    {
      string returnValue = string.Empty;
      Type aType = csoGenType.ServerSideType;
      if (aType.IsClass || (aType.IsValueType && !aType.IsEnum && !aType.IsPrimitive))
      {
        Type[] interfaces = csoGenType.ServerSideType.GetInterfaces();
        for (int i = 0; i < interfaces.Length; i++)
        {
          // Only interfaces already completed as generated types are listed, each prefixed by ",
          // ". The interfaces were generated before this script, and interface creation completes
          // immediately.
          if (mapsToCompletedCsoGeneratedType( interfaces[ i ] ))
          {
            // FullTypeName is the registered client name, for example "My.App.IShape".
            returnValue += ", " + allCsoTypes[ interfaces[ i ] ].FullTypeName;
          }
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Search in all properties for basic types or not. Then generates both the
    /// "weak" and "strong" dependencies to be generated.
    /// </summary>
    /// <param name="csoGeneratedType"></param>
    private static void resolveCsoGeneratedTypeDependencies( CsoGeneratedType csoGeneratedType )
    {
      Type aType = csoGeneratedType.ServerSideType;

      if (csoGeneratedType.LookupBaseType)
      {
        Type type = aType.BaseType;
        bool mapped = false;
        while (type != null)
        {
          if (mapsToCsoType( type ))
          {
            // The base dependency is the nearest ancestor mapped to any CsoType, native or
            // generated. When none exists, the CsoGenerated root from the native library is used
            // instead.
            csoGeneratedType.addStrongDependency( allCsoTypes[ type ] );
            mapped = true;
            break;
          }
          type = type.BaseType;
        }
        if (!mapped)
        {
          csoGeneratedType.addStrongDependency( allCsoTypes[ "CsoGateway.System.CsoGenerated" ] );
        }
      }
      else
      {
        csoGeneratedType.addStrongDependency( allCsoTypes[ "CsoGateway.System.CsoGenerated" ] );
      }

      // base implemented interface
      Type[] interfaces = csoGeneratedType.ServerSideType.GetInterfaces();
      for (int i = 0; i < interfaces.Length; i++)
      {
        if (mapsToCsoGeneratedType( interfaces[ i ] ))
        {
          // Base and interfaces are strong dependencies because the generated registerClass call
          // names them when the script runs.
          csoGeneratedType.addStrongDependency( allCsoTypes[ interfaces[ i ] ] );
        }
      }

      // defined consts
      FieldInfo[] fields = csoGeneratedType.ServerSideType.GetFields( BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic );
      for (int i = 0; i < fields.Length; i++)
      {
        // Constants whose type maps to a CsoType need that type's script loaded before this one,
        // because the constant is initialised when the script runs.
        if (fields[ i ].IsLiteral && mapsToCsoType( fields[ i ].FieldType ))
        {
          csoGeneratedType.addStrongDependency( allCsoTypes[ fields[ i ].FieldType ] );
        }
      }

      // defined properties
      PropertyInfo[] properties = aType.GetProperties( BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance );
      foreach (PropertyInfo property in properties)
      {
        // exclude excluded properties
        if (!isPropertyExcluded( property ))
        {
          MethodInfo temp = property.GetGetMethod( false );
          if (temp != null)
          {
            Type t = temp.ReturnParameter.ParameterType;
            // Property types are only weak dependencies, because the script never references them
            // at load time.
            if (mapsToCsoType( t ))
            {
              csoGeneratedType.addWeakDependency( allCsoTypes[ t ] );
            }

            if (property.GetCustomAttributes(typeof(CsoHashSourceAttribute),false).Length > 0 )
            {
              // Any hash source makes the script implement ICsoHashProvider, so that interface and
              // Hashing are required together.
              csoGeneratedType.addStrongDependency(allCsoTypes["CsoGateway.Collections.ICsoHashProvider"]);
              csoGeneratedType.addStrongDependency(allCsoTypes["CsoGateway.Collections.Hashing"]);
            }
          }
        }
      }
    }

    /// <summary>
    /// Builds the client script for an interface.
    /// </summary>
    /// <param name="csoGenType"></param>
    public static void createCsoGeneratedInterfaceSourceCode( CsoGeneratedType csoGenType )
    {
      StringBuilder builder = new StringBuilder();

      // get the namespace to used to generating a File.
      string namespaceName = getCsoGeneratedTypeNamespaceName( csoGenType.ServerSideType );

      // generate the string builder.
      // - header
      builder.AppendLine( "// ****************************************" );
      builder.AppendLine( string.Format( "// CSO Gateway version {0}", csoGatewayAssembly.GetName().Version.ToString() ) );
      builder.AppendLine( "// Copyright (C) 2010 John Sample" );
      builder.AppendLine( "// http://csogateway.example" );
      builder.AppendLine( "// http://www.csogateway.example" );
      builder.AppendLine( "// ****************************************" );
      builder.AppendLine( string.Format( "// interface {0}.{1}", namespaceName, csoGenType.ServerSideType.Name ) );
      builder.AppendLine( string.Format( "// dynamically generated from interface: \"{0}\"", csoGenType.ServerSideType.AssemblyQualifiedName ) );
      builder.AppendLine( "// ****************************************" );

      builder.AppendLine();

      // adding the namespace registration ( still needed for extensions and first item )
      builder.AppendLine();
      builder.AppendLine( "Type.registerNamespace('" + namespaceName + "');" );
      builder.AppendLine();

      // An interface becomes an empty constructor function that is registered with
      // registerInterface. Its members are not rendered.
      builder.AppendLine( string.Format( "{0}.{1} = function {2}${1}()", namespaceName, csoGenType.ServerSideType.Name, namespaceName.Replace( '.', '$' ) ) );
      builder.AppendLine( "{" );
      builder.AppendLine( "}" );
      builder.AppendLine();

      // Regsitring
      builder.AppendLine( string.Format( "{0}.{1}.registerInterface('{0}.{1}');", namespaceName, csoGenType.ServerSideType.Name ) );

      // Finishing the building
      csoGenType.SourceCode = builder.ToString();
    }

    /// <summary>
    /// Builds the client script for an enum.
    /// </summary>
    /// <param name="csoGenType"></param>
    private static void createCsoGeneratedEnumSourceCode( CsoGeneratedType csoGenType )
    {
      StringBuilder builder = new StringBuilder();

      // get the namespace to used to generating a File.
      string namespaceName = getCsoGeneratedTypeNamespaceName( csoGenType.ServerSideType );

      // generate the string builder.
      // - header
      builder.AppendLine( "// ****************************************" );
      builder.AppendLine( string.Format( "// CSO Gateway version {0}", csoGatewayAssembly.GetName().Version.ToString() ) );
      builder.AppendLine( "// Copyright (C) 2010 John Sample" );
      builder.AppendLine( "// http://csogateway.example" );
      builder.AppendLine( "// http://www.csogateway.example" );
      builder.AppendLine( "// ****************************************" );
      builder.AppendLine( string.Format( "// enum {0}.{1}", namespaceName, csoGenType.ServerSideType.Name ) );
      builder.AppendLine( string.Format( "// dynamically generated from enum: \"{0}\"", csoGenType.ServerSideType.AssemblyQualifiedName ) );
      builder.AppendLine( "// ****************************************" );

      builder.AppendLine();

      // adding the namespace registration ( still needed for extensions and first item )
      builder.AppendLine();
      builder.AppendLine( "Type.registerNamespace('" + csoGenType.NamespaceName + "');" );
      builder.AppendLine();


      // This produces, for example: My.App.Color = function(){}; followed by a prototype literal
      // of name:value pairs.
      builder.AppendLine( string.Format( "{0}.{1} = function(){{}};", csoGenType.NamespaceName, csoGenType.ServerSideType.Name ) );
      builder.AppendLine( string.Format( "{0}.{1}.prototype = ", csoGenType.NamespaceName, csoGenType.ServerSideType.Name ) );
      builder.AppendLine( "{" );
      builder.AppendLine( getEnumElements( csoGenType.ServerSideType ) );
      builder.AppendLine( "}" );
      builder.AppendLine();

      // Regsitring
      builder.AppendLine( string.Format( "{0}.{1}.registerEnum('{0}.{1}');", csoGenType.NamespaceName, csoGenType.ServerSideType.Name ) );

      // Finishing the building
      csoGenType.SourceCode = builder.ToString();
    }

	private static string getEnumElements(Type type)
	{
		var builder = new StringBuilder();

		var names = new List<string>();
		var values = new List<string>();

		// defining and ordering the enum elements 
		foreach (var name in Enum.GetNames(type))
		{
			names.Add(name);
		}
		foreach (var value in Enum.GetValues(type))
		{
			// The "D" format yields the underlying integer as digits, for example "-1" or "4".
			// GetNames and GetValues both list members in the same value order, so names[i] and
			// values[i] belong to the same member, and enums with duplicate values still give two
			// lists of equal length.
			values.Add(((Enum)value).ToString("D"));
		}

		// Building the string.
		for (int i = 0; i < names.Count; i++)
		{
			// Each member becomes "  Name:Value". A comma and newline separate members but never
			// follow the last one, so the prototype object literal has no trailing comma.
			builder.Append(string.Format("  {0}:{1}", names[ i ], values[ i ]));
			if (i < names.Count - 1) builder.AppendLine(",");
		}

		return builder.ToString();
	}

    /// <summary>
    /// Return true if the type passed in argument is "cso ready" ie :
    /// - it is an enum not yet mapped to a CsoType
    /// - or it is a class, struct (not primitive) or interface that has a
    ///   CsoGeneratedType attribute, is not generic, is not a nested type
    ///   and is not yet mapped to a CsoType
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    internal static bool isCsoReady( Type aType )
    {
      // Enums qualify without the attribute. Classes, non-primitive structs and interfaces need
      // CsoGeneratedType declared directly on them and must be neither generic nor nested. Any
      // type already mapped, complete or still in progress, is never cso ready.
      bool returnValue =
        ( aType.IsEnum && !mapsToCsoType( aType ) ) ||
        ( !aType.IsGenericType && !aType.IsNested && !mapsToCsoType( aType ) &&
          aType.IsClass && aType.GetCustomAttributes( typeof( CsoGeneratedTypeAttribute ), false ).Length > 0 ) ||
        ( !aType.IsGenericType && !aType.IsNested && !mapsToCsoType( aType ) &&
          aType.IsValueType && !aType.IsEnum && !aType.IsPrimitive && aType.GetCustomAttributes( typeof( CsoGeneratedTypeAttribute ), false ).Length > 0 ) ||
        ( !aType.IsGenericType && !aType.IsNested && !mapsToCsoType( aType ) &&
          aType.IsInterface && aType.GetCustomAttributes( typeof( CsoGeneratedTypeAttribute ), false ).Length > 0 );

      return returnValue;
    }

    /// <summary>
    /// Return true if the normalized type is nullable and its
    /// underlying generic type is cso ready.
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    internal static bool isNullableOfCsoReadyType( Type aType )
    {
      // This unwraps one level of Nullable: MyEnum? is accepted when MyEnum is cso ready. int? is
      // rejected, because int is neither an enum nor an attributed type.
      return ( aType.IsGenericType && ( aType.GetGenericTypeDefinition() == typeof( Nullable<> ) ) && isCsoReady( aType.GetGenericArguments()[ 0 ] ) );
    }

    /// <summary>
    /// Assert if a server side type is cso ready. Essentialy
    /// if this throws it means that the type isn't handled
    /// by CSO -> therefore we cannot convert it into a client
    /// side type.
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    internal static void assertCsoReady( Type aType )
    {
      // Map a defined CSO Native Type
      if (isCsoReady( aType ) == false)
      {
        // test if the type has a CSo type
        if (mapsToCsoType( aType ))
        {
          throw new CsoGatewayError( ErrorMessage.L_001, aType.FullName, getCsoTypeForType( aType ).FullTypeName );

        }

        // only enums, classes and structs are supported
        if (( !aType.IsEnum && !aType.IsClass ) && ( !aType.IsValueType || aType.IsEnum || aType.IsPrimitive ))
        {
          // Any type that is neither an enum, a class nor a non-primitive struct ends here,
          // including interfaces that are not ready.
          throw new CsoGatewayException( ExceptionMessage.L_000, aType.FullName );
        }

        // cannot be generic type regardless of the type.
        if ((aType.IsClass  && aType.IsGenericType) ||
            ( aType.IsValueType && !aType.IsEnum && !aType.IsPrimitive && aType.IsGenericType ) )
        {
          throw new CsoGatewayException( ExceptionMessage.L_003, aType.FullName );
        }

        // classes ARE NOT native, must have attribute
        if (aType.IsClass && aType.GetCustomAttributes( typeof( CsoGeneratedTypeAttribute ), false ).Length == 0)
        {
          throw new CsoGatewayError( ErrorMessage.L_002, aType.FullName );
        }

        // structs (not primitive) ARE NOT native, must have attribute
        if (aType.IsValueType && !aType.IsEnum && !aType.IsPrimitive && aType.GetCustomAttributes( typeof( CsoGeneratedTypeAttribute ), false ).Length == 0)
        {
          throw new CsoGatewayError( ErrorMessage.L_003, aType.FullName );
        }

        // For the moment this cannot happen ( but if the logic of the method changes at a point
        // in the future )
        throw new CsoGatewayError( ErrorMessage.L_004, aType.FullName );
      }
    }

    /// <summary>
    /// Extract the resource stream identified by the end of name in the List of resource
    /// names available by the current assembly
    /// </summary>
    /// <param name="endOfName"></param>
    /// <returns></returns>
    private static Stream getResourceStream( string endOfName )
    {
      string returnValue = null;
      // Manifest names carry a namespace prefix, so matching is done on the suffix. If several
      // names end with the same text, the first in GetManifestResourceNames order wins. No match
      // raises L_005 rather than returning null.
      for (int i = 0; i < resourceNames.Length && returnValue == null; i++)
      {
        if (resourceNames[ i ].EndsWith( endOfName ))
        {
          returnValue = resourceNames[ i ];
        }
      }

      if (returnValue == null)
      {
        throw new CsoGatewayError( ErrorMessage.L_005, endOfName );
      }

      return csoGatewayAssembly.GetManifestResourceStream( returnValue );
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    internal static bool javascriptPrimitiveTypeExistFor( Type aType )
    {
      return mapsToJavascriptPrimitiveType( aType );
    }

    /// <summary>
    /// The types that are predefined in javascript 
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    internal static bool javascriptPredefinedCoreObjectExistFor( Type aType )
    {
      return mapsToJavascriptPredefinedCoreObject( aType );
    }

    /// <summary>
    /// Search if the type is mapped in the collection of CsoType
    /// Used by the ToClientSideConvert to determine
    /// if it should convert a value (into a string)
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    internal static bool csoTypeExistFor( Type aType )
    {
      return mapsToCompletedCsoType( aType );
    }

    /// <summary>
    /// Evaluate if the type is an already generated cso, or if we must
    /// generate it
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    internal static bool csoGeneratedTypeExistFor( Type aType )
    {
      return mapsToCompletedCsoGeneratedType( aType );
    }

    /// <summary>
    /// Evaluate if the type is an already generated cso, or if we must
    /// generate it
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    internal static bool csoNativeTypeExistFor( Type aType )
    {
      return mapsToCompletedCsoNativeType( aType );
    }

    /// <summary>
    /// Lookup is by full client name, for example "CsoGateway.System.CsoGenerated".
    /// </summary>
    internal static bool csoTypeExist( string csoTypeName )
    {
      return allCsoTypes[ csoTypeName ] != null;
    }

    /// <summary>
    /// Return the script of the generated type with the provided name.
    /// This will force the loading of each direct dependency file plus 
    /// the file itself in a file
    /// </summary>
    /// <param name="csoGeneratedTypeName"></param>
    /// <returns></returns>
    internal static string getScriptForTypeName( string csoGeneratedTypeName )
    {
      // The name must belong to a generated type. A native type's name makes this cast fail.
      return ( (CsoGeneratedType) allCsoTypes[ csoGeneratedTypeName ] ).SourceCode;
    }

    /// <summary>
    /// Find the resource file stream and return the content 
    /// as string.
    /// </summary>
    /// <param name="fileName">fileName should only contain the file name (with extension)</param>
    /// <returns></returns>
    internal static string getScriptForFileName( string fileName )
    {
      // The full script is read and the reader is disposed, which also closes the resource stream.
      using (StreamReader temp = new StreamReader( getResourceStream( fileName ) ))
      {
        return temp.ReadToEnd();
      }
    }

    /// <summary>
    /// Extract the cso type if the server side type is already
    /// bound to a cso type. 
    /// Used for mapping the javascript type and creating them if needed.
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    internal static CsoType getCsoTypeForType( Type aType )
    {
      return allCsoTypes[ normalizeType( aType ) ];
    }

    /// <summary>
    /// Get the converter used to 
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    internal static Type getConverterTypeForType( Type aType )
    {
      Type normalizedType = normalizeType( aType );
      // The caller must pass a type mapped to a native type, or the cast fails. The normalized
      // type is the key, so int? uses int's converter.
      return ( (CsoNativeType) allCsoTypes[ normalizedType ] ).ServerSideTypesToConverterMapping[ normalizedType ];
    }

    /// <summary>
    /// utility method to verify if the returning type of the property is
    /// Cso Compatible ie:
    /// mapped to a converter or an javascript primitive, or cso known type.
    /// 
    /// Normalize the input type, can handle nullable types.
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    private static bool isCsoCompatible( Type aType )
    {
      return ( mapsToJavascriptPrimitiveType( aType ) || ( mapsToCsoType( aType ) ) || mapsToJavascriptPredefinedCoreObject( aType ) );
    }

    /// <summary>
    /// Return true if the server type is mapped to a client 
    /// javascript primitive type.
    /// normalize generic type
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    private static bool mapsToJavascriptPrimitiveType( Type aType )
    {
      Type target = normalizeType( aType );
      // Guid and char are treated as client primitives alongside the numeric types, and nullable
      // forms of all of them match after normalization.
      return ( target == typeof( string ) ||
              target == typeof( char ) ||
              target == typeof( bool ) ||
              target == typeof( sbyte ) ||
              target == typeof( byte ) ||
              target == typeof( Int16 ) ||
              target == typeof( UInt16 ) ||
              target == typeof( Int32 ) ||
              target == typeof( UInt32 ) ||
              target == typeof( Int64 ) ||
              target == typeof( UInt64 ) ||
              target == typeof( Single ) ||
              target == typeof( Double ) ||
              target == typeof( Decimal ) ||
              target == typeof( Guid ));
    }

    /// <summary>
    /// Return true if the server type is one of the types
    /// available in javascript.
    /// normalize generic type
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    private static bool mapsToJavascriptPredefinedCoreObject( Type aType )
    {
      Type target = normalizeType( aType );
			// Every array type, such as int[] or string[,], derives from System.Array, so any
			// array counts. DateTime? also qualifies after normalization.
			return target == typeof(DateTime) || target.BaseType == typeof(Array);
    }

    /// <summary>
    /// Determine if the server type is mapped to a cso type
    /// normalize generic type
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    private static bool mapsToCsoType( Type aType )
    {
      Type target = normalizeType( aType );
      return allCsoTypes[ target ] != null;
    }

    /// <summary>
    /// Determine if the server type is mapped to a CsoGenerated type
    /// normalize generic type
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    private static bool mapsToCsoGeneratedType( Type aType )
    {
      Type target = normalizeType( aType );
      CsoType type = null;
      if (allCsoTypes[ target ] != null)
      {
        type = allCsoTypes[ target ];
      }

      return type != null && type is CsoGeneratedType;
    }

    /// <summary>
    /// Determine if the server type is mapped to a CsoNative type
    /// normalize generic type
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    private static bool mapsToCsoNativeType( Type aType )
    {
      Type target = normalizeType( aType );
      CsoType type = null;
      if (allCsoTypes[ target ] != null)
      {
        type = allCsoTypes[ target ];
      }

      return type != null && type is CsoNativeType;
    }

    /// <summary>
    /// normalize the type mapping ( handle generic types)
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    private static Type normalizeType( Type aType )
    {
      // Nullable<T> must be tested before the generic branch below. Otherwise int? would normalize
      // to Nullable<> rather than int, and every nullable lookup would miss its mapping.
      if (aType.IsGenericType && aType.GetGenericTypeDefinition() == typeof( Nullable<> ))
      {
        return aType.GetGenericArguments()[ 0 ];
      }

      if (aType.IsGenericType)
      {
        // Any other generic type is keyed by its open definition, so List<string> and List<int>
        // both resolve to whatever is registered for List<>.
        return aType.GetGenericTypeDefinition();
      }
      return aType;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="aType"></param>
    /// <returns></returns>
    private static bool mapsToCompletedCsoType( Type aType )
    {
      Type target = normalizeType( aType );
      CsoType type = allCsoTypes[ target ];

      return ( type != null && type.IsCreationCompleted );
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    private static bool mapsToCompletedCsoGeneratedType( Type aType )
    {
      Type target = normalizeType( aType );
      CsoType type = allCsoTypes[ target ];

      return ( type != null && type is CsoGeneratedType && type.IsCreationCompleted );
    }

    private static bool mapsToCompletedCsoNativeType( Type aType )
    {
      Type target = normalizeType( aType );
      CsoType type = allCsoTypes[ target ];

      return ( type != null && type is CsoNativeType && type.IsCreationCompleted );
    }

    /// <summary>
    /// 
    /// </summary>
    private class CsoTypeCollection
    {
      private readonly Hashtable csoTypeNameToCsoTypeDictionary;

      private readonly Hashtable typeToCsoTypeDictionary;

      private readonly Hashtable scriptFileNameToScriptFileInfo;

      public CsoTypeCollection()
      {
        csoTypeNameToCsoTypeDictionary = new Hashtable();
        typeToCsoTypeDictionary = new Hashtable();
        scriptFileNameToScriptFileInfo = new Hashtable();
      }

      public CsoType this[ string fullTypeName ]
      {
        get
        {
          if (csoTypeNameToCsoTypeDictionary.ContainsKey( fullTypeName ))
          {
            return (CsoType) csoTypeNameToCsoTypeDictionary[ fullTypeName ];
          }

          return null;
        }
      }

      public CsoType this[ Type aType ]
      {
        get
        {
          Type key = normalizeType( aType );
          if (typeToCsoTypeDictionary.ContainsKey( key ))
          {
            CsoType temp = (CsoType) typeToCsoTypeDictionary[ key ];
            // A type entry is returned only while its name is still present in the name table,
            // which makes the name table the deciding index.
            if (csoTypeNameToCsoTypeDictionary.ContainsKey( temp.FullTypeName ))
            {
              return temp;
            }

            return null;
          }

          return null;
        }
      }

      public LibraryScriptFileInformation getScriptFileInfo( string filename )
      {
        if (scriptFileNameToScriptFileInfo.ContainsKey( filename ))
        {
          return (LibraryScriptFileInformation) scriptFileNameToScriptFileInfo[ filename ];
        }

        return null;
      }

      /// <summary>
      /// 
      /// </summary>
      /// <param name="csoType"></param>
      public void addCsoNativeType( CsoNativeType csoType )
      {
        foreach (Type aType in csoType.ServerSideTypes)
        {
          // The indexer assignment lets a later native type take over a server type that an
          // earlier one already claimed. The name table below uses Add, so a duplicate full name
          // throws ArgumentException.
          typeToCsoTypeDictionary[ aType ] = csoType;
        }

        csoTypeNameToCsoTypeDictionary.Add( csoType.FullTypeName, csoType );
      }

      /// <summary>
      /// 
      /// </summary>
      /// <param name="csoType"></param>
      public void addCsoGeneratedType( CsoGeneratedType csoType )
      {
        // Both tables use Add, so registering the same generated type twice throws.
        // createCsoGeneratedType guards against this with isCsoReady and its in-lock recheck.
        csoTypeNameToCsoTypeDictionary.Add( csoType.FullTypeName, csoType );
        typeToCsoTypeDictionary.Add( csoType.ServerSideType, csoType );
      }

      public void addScriptFileInfo( LibraryScriptFileInformation scriptFileInfo )
      {
        scriptFileNameToScriptFileInfo.Add( scriptFileInfo.FileName, scriptFileInfo );
      }

      public void Clear()
      {
        csoTypeNameToCsoTypeDictionary.Clear();
        typeToCsoTypeDictionary.Clear();
        scriptFileNameToScriptFileInfo.Clear();
      }

      public object SyncRoot
      {
        get
        {
          // The collection itself is the lock object that createCsoGeneratedType uses to serialise
          // generation.
          return this;
        }
      }
    }
  }
}
