/*
 * Checks the client scripts the Loader generates for the sample types. Each type is first passed
 * through the converter, which makes the Loader generate its script, and the tests then fetch
 * those scripts by client name and look for the constructor, base call, hash array and
 * registration lines.
 */
using System;
using ca.veltania.csogateway;
using ca.veltania.csogateway.Reflection;
using Xunit;

namespace CsoGateway.Tests
{
  public class LoaderTests
  {
    [Fact]
    public void GeneratesClassesStructsEnumsAndInterfaces()
    {
      // Employee brings Grade along through its property, so the enum's script is generated too
      ConverterTests.Render(new Employee { Grade = Grade.Senior });
      ConverterTests.Render(new Contractor());
      Assert.Equal("new ConfiguredTypes.Point(1,2)", ConverterTests.Render(new Point { X = 1, Y = 2 }));

      var employee = Loader.getScriptForTypeName("Test.Model.Employee");
      // own properties come first in declaration order, with Password left out, and the inherited
      // Name comes last and is handed to Person through initializeBase
      Assert.Contains("Test.Model.Employee = function Test$Model$Employee(Id, Grade, Shift, Badge, Codes, Skills, Name)", employee);
      Assert.Contains("Test.Model.Employee.initializeBase(this, [Name]);", employee);
      Assert.Contains("Test.Model.Employee.MaxLevel = 9;", employee);
      Assert.DoesNotContain("Password", employee);
      // Id, the [CsoHashSource] property, fills the first slot of the hash array
      Assert.Contains("x[0]= this._Id;", employee);
      // after the base Person come the interfaces: the hash provider, which appears alongside a
      // hash source, and INamed from the model
      Assert.Contains("Test.Model.Employee.registerClass('Test.Model.Employee', Test.Model.Person, Sys.IDisposable, CsoGateway.Collections.ICsoHashProvider, Test.Model.INamed);", employee);

      var contractor = Loader.getScriptForTypeName("Test.Model.Contractor");
      Assert.Contains("Test.Model.Contractor = function Test$Model$Contractor(Agency)", contractor);
      // with true as the third attribute argument, Contractor is not based on Person: it takes
      // only Agency and derives from CsoGenerated
      Assert.DoesNotContain("initializeBase", contractor);
      Assert.Contains("registerClass('Test.Model.Contractor', CsoGateway.System.CsoGenerated, Sys.IDisposable);", contractor);

      Assert.Contains("registerClass('ConfiguredTypes.Point', CsoGateway.System.CsoGenerated, Sys.IDisposable);", Loader.getScriptForTypeName("ConfiguredTypes.Point"));
      Assert.Contains("Senior:2", Loader.getScriptForTypeName("ConfiguredTypes.Grade"));
      Assert.Contains("ConfiguredTypes.Grade.registerEnum('ConfiguredTypes.Grade');", Loader.getScriptForTypeName("ConfiguredTypes.Grade"));
      Assert.Contains("Test.Model.INamed.registerInterface('Test.Model.INamed');", Loader.getScriptForTypeName("Test.Model.INamed"));
    }

    [Fact]
    public void TakesTheNamespaceConfiguredForAnAssemblyQualifiedName()
    {
      ConverterTests.Render(new ConfiguredByName());
      // the attribute gives no namespace, so the one set in the library's settings for this
      // assembly-qualified name is used
      Assert.Equal("ByAssemblyQualifiedName.ConfiguredByName", Loader.getCsoTypeForType(typeof(ConfiguredByName)).FullTypeName);
    }

    [Fact]
    public void RefusesTypesThatCannotBeGenerated()
    {
      // a generic type raises a CsoGatewayException, while an undecorated type raises a
      // CsoGatewayError, a separate exception type
      Assert.StartsWith("[EXC-L-003]", Assert.Throws<CsoGatewayException>(() => Loader.createCsoGeneratedType(typeof(Generic<Int32>))).Message);
      Assert.StartsWith("[ERR-L-002]", Assert.Throws<CsoGatewayError>(() => Loader.createCsoGeneratedType(typeof(Undecorated))).Message);
    }
  }
}
