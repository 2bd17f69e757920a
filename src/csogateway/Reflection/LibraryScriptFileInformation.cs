/*
 * Records a library script file's name and the native types it defines. addContainedType skips any
 * type already in the list, as judged by Equals.
 */
using System;
using System.Collections.Generic;

namespace ca.veltania.csogateway.Reflection
{
  class LibraryScriptFileInformation
  {
    private String fileName;
    internal String FileName
    {
      get { return this.fileName; }
    }

    private List<CsoNativeType> containedTypes;
    internal List<CsoNativeType> ContainedTypes
    {
      get { return this.containedTypes; }
    }

    internal LibraryScriptFileInformation(String fileName)
    {
      this.fileName = fileName;
      containedTypes = new List<CsoNativeType>(5);
    }

    internal void addContainedType(CsoNativeType csoNativeType)
    {
      if (!containedTypes.Contains(csoNativeType))
      {
        containedTypes.Add(csoNativeType);
      }
    }
  }
}
