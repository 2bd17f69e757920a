/*
 * Runs the example web site as a separate process and checks the pages and the handler it serves
 * over HTTP. ExampleSite is an xUnit class fixture, so one site starts for all tests of
 * ExampleSiteTests and is killed when they finish, and its Get, Post and GetError are how the
 * tests reach it. The tests pull the script imports and the inline variable scripts out of the
 * HTML with regular expressions. AssertPageRuns replays those scripts in node through
 * ClientScriptTests.RunPage to read the created objects back.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace CsoGateway.Tests
{
  // the example site, started with the README's start command on a free port of 127.0.0.1
  public class ExampleSite : IDisposable
  {
    internal readonly String Url;
    readonly Process start;

    public ExampleSite()
    {
      // binding port 0 lets the system pick a free port, which is read and then released for the
      // site to take
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      var port = ((IPEndPoint) listener.LocalEndpoint).Port;
      listener.Stop();

      var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
      // walks up from the test binaries until a directory holds example/start
      while (!File.Exists(Path.Combine(root.FullName, "example", "start")))
      {
        root = root.Parent;
      }
      // the port is the script's only argument, and the address built next uses the same port
      start = Process.Start(new ProcessStartInfo("bash", String.Format("\"{0}\" {1}", Path.Combine(root.FullName, "example", "start"), port)) { UseShellExecute = false });
      Url = String.Format("http://127.0.0.1:{0}/", port);

      // polls the default page once a second until it answers
      for (var tries = 0; ; tries++)
      {
        try
        {
          Get("Default.aspx");
          break;
        }
        catch (WebException) when (tries < 180 && !start.HasExited)
        {
          Thread.Sleep(1000);
        }
      }
    }

    internal String Get(String path)
    {
      using (var client = new WebClient { Encoding = Encoding.UTF8 })
      {
        return client.DownloadString(Url + path);
      }
    }

    internal String Post(String path, NameValueCollection form)
    {
      using (var client = new WebClient { Encoding = Encoding.UTF8 })
      {
        // UploadValues posts the form URL-encoded and returns raw bytes, decoded here as UTF-8 to
        // match the text from Get
        return Encoding.UTF8.GetString(client.UploadValues(Url + path, form));
      }
    }

    // the body of an error answer
    internal String GetError(String path)
    {
      // WebClient throws WebException for an error status, and its response still carries the body
      // of the error page
      var error = Assert.Throws<WebException>(() => Get(path));
      using (var reader = new StreamReader(error.Response.GetResponseStream()))
      {
        return reader.ReadToEnd();
      }
    }

    public void Dispose()
    {
      // the start process is stopped by running kill on its id, then given up to 30 s to exit
      Process.Start("kill", start.Id.ToString()).WaitForExit();
      start.WaitForExit(30000);
    }
  }

  public class ExampleSiteTests : IClassFixture<ExampleSite>
  {
    /// <summary>
    /// group 1 is the src of an imported script, group 2 the body of an inline one
    /// </summary>
    const String scriptTag = "<script type=\"text/javascript\"(?: src=\"([^\"]+)\")?>(.*?)</script>";
    readonly ExampleSite site;

    public ExampleSiteTests(ExampleSite site)
    {
      this.site = site;
    }

    static List<String> Imports(String page)
    {
      // only tags with a src count, and each src is URL-decoded so the type names in its query
      // read as plain text
      return Regex.Matches(page, scriptTag).Cast<Match>().Where(m => m.Groups[1].Success).Select(m => WebUtility.UrlDecode(m.Groups[1].Value)).ToList();
    }

    static List<String> Variables(String page)
    {
      // the inline scripts that declare a variable, one per object the page sends to the client
      return Regex.Matches(page, "<script type=\"text/javascript\">(var .*?)</script>").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
    }

    // runs the page's scripts, fetched from the site, and its inline scripts in node, and reads its objects back
    void AssertPageRuns(String page)
    {
      // Singleline lets an inline body span lines; imports are fetched with their raw,
      // still-encoded src, and all pieces keep page order so each script runs after those it needs
      var scripts = Regex.Matches(page, scriptTag, RegexOptions.Singleline).Cast<Match>()
        .Select(m => m.Groups[1].Success ? site.Get(m.Groups[1].Value) : m.Groups[2].Value);

      // 28800000 is 8 hours in milliseconds; get_Password is absent because the property is
      // excluded, so that part of the expression yields null; trapped holds the message of a
      // trapped conversion error instead of an object
      Assert.Equal("[\"Ann\",\"Ann (Manager)\",\"JavaScript\",28800000,1267401600000,1234.5,\"0f8fad5b-d9cb-469f-a165-70867728950e\",true,40,null," +
        "\"Montreal\",3,3,\"lead\",2,[\"a\",\"b\"],\"first\",\"top\",[\"red\",\"blue\"],true,\"y\",\"value\",\"value\"," +
        "\"[EXC-OG-003] Attempt to pass object (not cso-compatible) in the CsoGateway failed. The type of this object (System.Text.StringBuilder) is not cso-compatible.\"]",
        ClientScriptTests.RunPage(scripts,
        "[employee.get_Name(), employee.get_title(), employee.get_Skills().get_item(1), employee.get_Shift().get_totalMilliseconds(), employee.get_Hired().getTime()," +
        " employee.get_Salary(), employee.get_Badge(), employee.get_Role() === UserDefinedTypes.Role.Manager, UserDefinedTypes.Employee.MaxHoursPerWeek, employee.get_Password || null," +
        " office.get_City(), office.get_Floor(), list.get_count(), dictionary.get_item(employee), dictionary.get_count(), sortedList.get_keys(), queue.peek(), stack.peek()," +
        " nameValues.getValues('color'), bits.get_item(0), linkedList.get_item(1), hashtable.get_item('key'), stringDictionary.get_item('name'), trapped]"));
    }

    [Fact]
    public void PageImportsItsScriptsAndCreatesItsObjects()
    {
      var page = site.Get("Default.aspx");
      var imports = Imports(page);
      // index of the first import that contains the name, or -1 when none does
      Func<String, Int32> position = name => imports.FindIndex(import => import.Contains(name));

      Assert.Equal("csogateway.axd?import=_3._5._0._0._3._5._30729._1.MicrosoftAjax.js", imports[0]);
      Assert.Equal("csogateway.axd?import=CsoGatewayGlobalFunctions.js", imports[1]);
      Assert.True(position("CsoGateway.System.js") < position("((UserDefinedTypes.Person)"));
      Assert.True(position("CsoGateway.Collections.js") < position("((UserDefinedTypes.Employee)"));
      Assert.True(position("((UserDefinedTypes.IPayable)") < position("((UserDefinedTypes.Employee)"));
      Assert.True(position("((UserDefinedTypes.Person)") < position("((UserDefinedTypes.Employee)"));
      Assert.True(position("((UserDefinedTypes.Employee)") < position("Scripts/Employee.js"));
      // after index 1, that is, after the Microsoft Ajax script and the global functions
      Assert.True(position("((Places.Office)") > 1);
      Assert.True(position("((UserDefinedTypes.Role)") > 1);
      Assert.Equal(10, imports.Count);
      Assert.Equal(13, Variables(page).Count);
      Assert.Contains("var office = new Places.Office('Montreal',3);", Variables(page));
      AssertPageRuns(page);
    }

    [Fact]
    public void PostBackKeepsTheImportsAndObjects()
    {
      var page = site.Get("Default.aspx");
      var form = new NameValueCollection { { "PostBack", "Post back" } };
      // every hidden field is sent back HTML-decoded, as a browser would send it, together with
      // the button name so that the page sees a post back
      foreach (Match field in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\" />"))
      {
        form.Add(field.Groups[1].Value, WebUtility.HtmlDecode(field.Groups[2].Value));
      }

      var postedBack = site.Post("Default.aspx", form);

      // a post back must reproduce exactly the same imports and variable scripts
      Assert.Equal(Imports(page), Imports(postedBack));
      Assert.Equal(Variables(page), Variables(postedBack));
    }

    [Fact]
    public void HandlerViewsTypesAndImportsTheLibrary()
    {
      // view accepts a short class name such as Employee as well as a full type name
      Assert.Contains("Client side: 'UserDefinedTypes.Employee'", site.Get("csogateway.axd?view=Employee"));
      Assert.Contains("UserDefinedTypes.Employee.registerClass(", site.Get("csogateway.axd?view=Employee"));
      Assert.Contains("Client side: 'CsoGateway.Collections.List'", site.Get("csogateway.axd?view=System.Collections.ArrayList"));
      Assert.Contains("<a href=\"csogateway.axd?import=CsoGateway.Collections.js\">", site.Get("csogateway.axd?view=System.Collections.ArrayList"));
      Assert.Contains("Type 'System.Int32' maps to a javascript primitive type", site.Get("csogateway.axd?view=System.Int32"));
      Assert.Contains("Cannot find type 'No.Such.Type'.", site.Get("csogateway.axd?view=No.Such.Type"));
      // names echoed in the handler's pages are HTML-encoded, so < and > come back as &lt; and
      // &gt;, and the %26 in the next query arrives as & and returns as &amp;
      Assert.Contains("Cannot find type 'Dictionary&lt;,&gt;'.", site.Get("csogateway.axd?view=Dictionary<,>"));
      Assert.Contains("Type.registerNamespace", site.Get("csogateway.axd?import=_1._0._61025._0.MicrosoftAjax.js"));
      Assert.Contains("Unrecognized sub-command: everything", site.Get("csogateway.axd?reset=everything"));
      Assert.Contains("Unrecognized sub-command: types&amp;scripts", site.Get("csogateway.axd?reset=types%26scripts"));
      // two sub-commands in one request, and the list command, come back as error answers rather
      // than as pages
      Assert.Contains("EXC-I-000", site.GetError("csogateway.axd?view=System.Int32&import=CsoGateway.System.js"));
      Assert.Contains("EXC-I-001", site.GetError("csogateway.axd?list=all"));
    }

    [Fact]
    public void PageWorksAfterTheTypesAreReset()
    {
      // after the flush the page must still convert its objects and import working scripts, so its
      // types get generated again
      Assert.Contains("All CsoTypes were flushed.", site.Get("csogateway.axd?reset=all"));
      AssertPageRuns(site.Get("Default.aspx"));
    }
  }
}
