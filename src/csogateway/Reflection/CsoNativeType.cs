/*
 * Describes a client-side type defined by a library script: the server-side types it stands for,
 * the converter type for each of them, and the script file that defines it.
 */
using System;
using System.Collections.Generic;

namespace ca.veltania.csogateway.Reflection
{
  class CsoNativeType : CsoType
  {
    private List<Type> serverSideTypes;
    internal List<Type> ServerSideTypes
    {
      get { return this.serverSideTypes; }
      set { this.serverSideTypes = value; }
    }

    private Dictionary<Type, Type> serverSideTypesToConverterMapping;
    internal Dictionary<Type, Type> ServerSideTypesToConverterMapping
    {
      get { return this.serverSideTypesToConverterMapping; }
      set { this.serverSideTypesToConverterMapping = value; }
    }

    private LibraryScriptFileInformation scriptFileInfo;
    internal LibraryScriptFileInformation ScriptFileInfo
    {
      get { return this.scriptFileInfo; }
      set { this.scriptFileInfo = value; }
    }
  }
}
