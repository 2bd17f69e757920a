/*
 * Checks, in node, that creation strings from the converter build working client objects. The
 * library scripts and the generated type scripts are loaded first, each after the scripts it
 * relies on. RunPage is shared with ExampleSiteTests, and Render comes from ConverterTests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ca.veltania.csogateway.Reflection;
using Xunit;

namespace CsoGateway.Tests
{
  public class ClientScriptTests
  {
    // runs the scripts in node as a page would, and returns the JSON of the expression
    internal static String RunPage(IEnumerable<String> scripts, String expression)
    {
      var node = new ProcessStartInfo("node", "\"" + System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "page.js") + "\"") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
      using (var process = Process.Start(node))
      {
        // the scripts and then the expression go to standard input separated by NUL characters, so
        // the expression is always the last piece, and closing the input ends the page
        process.StandardInput.Write(String.Join("\0", scripts) + "\0" + expression);
        process.StandardInput.Close();
        var output = process.StandardOutput.ReadToEnd();
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        // on a failed run the assertion message carries what node wrote to standard error
        Assert.True(process.ExitCode == 0, error);
        return output;
      }
    }

    [Fact]
    public void CreationStringsRunOnTheLibraryScripts()
    {
      var first = new Employee { Id = 7, Name = "Ann", Shift = TimeSpan.FromMinutes(90), Codes = new[] { 42 }, Skills = new List<String> { "C#", "line1\nline2" } };
      var dictionary = new Dictionary<Employee, String> { { first, "first" } };
      var stack = new Stack<Int32>(new[] { 1, 2, 3 });
      var page = String.Format("var first = {0}; var other = {1}; var dictionary = {2}; var stack = {3};",
        ConverterTests.Render(first), ConverterTests.Render(new Employee { Id = 7 }), ConverterTests.Render(dictionary), ConverterTests.Render(stack));

      // library scripts come first, then the type scripts, with Person and INamed ahead of
      // Employee, which derives from one and implements the other
      var scripts = new List<String> { Loader.getScriptForFileName("_3._5._0._0._3._5._30729._1.MicrosoftAjax.js"), Loader.getScriptForFileName("CsoGatewayGlobalFunctions.js"),
        Loader.getScriptForFileName("CsoGateway.System.js"), Loader.getScriptForFileName("CsoGateway.Collections.js") };
      foreach (var type in new[] { "Test.Model.Person", "Test.Model.INamed", "ConfiguredTypes.Grade", "Test.Model.Employee" })
      {
        scripts.Add(Loader.getScriptForTypeName(type));
      }
      scripts.Add(page);

      // 5400000 is 90 minutes in milliseconds; other is a different object with the same Id 7, the
      // [CsoHashSource] property, so the dictionary finds first's entry under it; peek gives 3,
      // the last value pushed
      Assert.Equal("[\"Ann\",7,5400000,[42],2,\"line1\\nline2\",\"00000000-0000-0000-0000-000000000000\",true,\"first\",true,1,3,3]", RunPage(scripts,
        "[first.get_Name(), first.get_Id(), first.get_Shift().get_totalMilliseconds(), first.get_Codes(), first.get_Skills().get_count(), first.get_Skills().get_item(1), first.get_Badge()," +
        " first !== other, dictionary.get_item(other), dictionary.containsKey(other), dictionary.get_count(), stack.peek(), stack.get_count()]"));
    }
  }
}
