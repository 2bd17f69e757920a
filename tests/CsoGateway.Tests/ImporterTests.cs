/*
 * Checks the order in which the Importer control emits script imports. Objects are converted
 * inside a request of their own, then the Importer renders the imports gathered for that request,
 * and the script names are read back from the src attributes. Providers must come before their
 * consumers, and a cycle is refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using ca.veltania.csogateway;
using ca.veltania.csogateway.Controls;
using Xunit;

namespace CsoGateway.Tests
{
  public class ImporterTests
  {
    // renders the objects, then the Importer, in one request of their own
    static String RenderImports(params Object[] objects)
    {
      ConverterTests.Render(0L); // the library reads its settings before the request, as in a started site
      var importer = new Importer { Page = new Page(), MsAjaxLibraryVersion = Importer.MicrosoftAjaxLibraryVersion.v3_5 };
      // the conversions below run inside this request context, and the finally block clears the
      // static context so no later test sees it
      HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx", ""), new HttpResponse(TextWriter.Null));
      try
      {
        foreach (var obj in objects)
        {
          ConverterTests.Render(obj);
        }
        var writer = new StringWriter();
        importer.RenderControl(new HtmlTextWriter(writer));
        // names are left URL-encoded, so callers decode them before matching
        return String.Join(" ", Regex.Matches(writer.ToString(), "src=\"csogateway.axd\\?import=([^\"]+)\"").Cast<Match>().Select(m => m.Groups[1].Value));
      }
      finally
      {
        HttpContext.Current = null;
      }
    }

    [Fact]
    public void ImportsProvidersBeforeTheirConsumers()
    {
      var imports = RenderImports(new Employee(), new Dictionary<String, Int32>()).Split(' ');

      Assert.Equal("_3._5._0._0._3._5._30729._1.MicrosoftAjax.js", imports[0]);
      Assert.Equal("CsoGatewayGlobalFunctions.js", imports[1]);
      // decoding turns the escaped query back into names such as ((Test.Model.Person)
      Func<String, Int32> position = name => Array.FindIndex(imports, import => WebUtility.UrlDecode(import).StartsWith(name));
      Assert.True(position("CsoGateway.System.js") < position("((Test.Model.Person)"));
      Assert.True(position("((Test.Model.Person)") < position("((Test.Model.Employee)"));
      Assert.True(position("((Test.Model.INamed)") < position("((Test.Model.Employee)"));
      Assert.True(position("CsoGateway.Collections.js") < position("((Test.Model.Employee)"));
      Assert.Equal(8, imports.Length);
    }

    [Fact]
    public void RefusesCircularImports()
    {
      // Cyclic names CsoGateway.System.js as its extension, so no import order can satisfy both
      // and the import is refused
      Assert.StartsWith("[EXC-I-002]", Assert.Throws<CsoGatewayException>(() => RenderImports(new Cyclic())).Message);
    }
  }
}
