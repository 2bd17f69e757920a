/*
 * Sample model types that the converter, Loader, Importer and client script tests run against.
 * Test parallelization is turned off for the whole assembly because the tests share state: the
 * library's generated types, the static HttpContext.Current and the example site process.
 */
using System;
using System.Collections.Generic;
using ca.veltania.csogateway;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CsoGateway.Tests
{
  [CsoGeneratedType("Test.Model")]
  public interface INamed
  {
    string Name { get; }
  }

  public enum Grade
  {
    Junior = 1,
    Senior = 2
  }

  [CsoGeneratedType("Test.Model")]
  public class Person
  {
    public string Name { get; set; }
  }

  [CsoGeneratedType("Test.Model")]
  public class Employee : Person, INamed
  {
    /// <summary>
    /// const fields become static values on the client class, as in MaxLevel = 9
    /// </summary>
    public const Int32 MaxLevel = 9;

    [CsoHashSource]
    public Int32 Id { get; set; }

    [CsoPropertyExclude]
    public String Password { get; set; }

    public Grade Grade { get; set; }
    public TimeSpan Shift { get; set; }
    public Guid Badge { get; set; }
    public Int32[] Codes { get; set; }
    public List<String> Skills { get; set; }
  }

  /// <summary>
  /// the true argument keeps Person off Contractor's client-side base, so its constructor takes
  /// only Agency
  /// </summary>
  [CsoGeneratedType("Test.Model", null, true)]
  public class Contractor : Person
  {
    public String Agency { get; set; }
  }

  [CsoGeneratedType]
  public struct Point
  {
    public Int32 X { get; set; }
    public Int32 Y { get; set; }
  }

  [CsoGeneratedType]
  public class ConfiguredByName
  {
  }

  // its extension names the library's own script, so that script and the type need each other
  [CsoGeneratedType("Test.Model", "CsoGateway.System.js")]
  public class Cyclic
  {
  }

  /// <summary>
  /// generic types cannot be generated and are refused
  /// </summary>
  [CsoGeneratedType]
  public class Generic<T>
  {
  }

  /// <summary>
  /// no attribute and no native mapping, used to check that such types are refused
  /// </summary>
  public class Undecorated
  {
  }
}
