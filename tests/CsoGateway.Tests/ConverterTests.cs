/*
 * Renders .NET values into the javascript text the converter emits and checks that text:
 * primitives, escaped strings, dates, arrays, generated types and native collections, plus the
 * error codes for values javascript cannot hold exactly. Render is the helper the other test
 * classes use to push a value through ToClientSideMainConverter, which is also how they get the
 * library to load its settings and generate type scripts. One test drives an ObjectGateway control
 * directly to see a trapped conversion error rendered as a string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web.UI;
using ca.veltania.csogateway;
using ca.veltania.csogateway.Controls;
using Xunit;

namespace CsoGateway.Tests
{
  public class ConverterTests
  {
    internal static String Render(Object value)
    {
      var builder = new StringBuilder();
      // the converter writes into the caller's builder; a fresh builder per call keeps each
      // rendering separate
      ToClientSideMainConverter.RenderCsoCompatibleObject(value, builder);
      return builder.ToString();
    }

    [Fact]
    public void RendersValues()
    {
      Assert.Equal("null", Render(null));
      // strings become single-quoted literals in which the single quote, the double quote and the
      // backslash are each escaped by a backslash
      Assert.Equal("'a\\'b\\\"c\\\\d'", Render("a'b\"c\\d"));
      Assert.Equal("'x'", Render('x'));
      Assert.Equal("true,false", Render(true) + "," + Render(false));
      Assert.Equal("-1,2,-3,4,-5,6", String.Join(",", Render((SByte) (-1)), Render((Byte) 2), Render((Int16) (-3)), Render((UInt16) 4), Render(-5), Render(6U)));
      // 9007199254740992 is 2^53, the top of the range where a javascript number still holds every
      // integer exactly, and it is accepted for both long and ulong
      Assert.Equal("9007199254740992,9007199254740992", Render(9007199254740992L) + "," + Render(9007199254740992UL));
      Assert.Equal("1.5,Number.NaN,Number.POSITIVE_INFINITY,Number.NEGATIVE_INFINITY", String.Join(",", Render(1.5f), Render(Single.NaN), Render(Single.PositiveInfinity), Render(Single.NegativeInfinity)));
      Assert.Equal("0.1,Number.NaN,Number.POSITIVE_INFINITY,Number.NEGATIVE_INFINITY", String.Join(",", Render(0.1), Render(Double.NaN), Render(Double.PositiveInfinity), Render(Double.NegativeInfinity)));
      Assert.Equal("12.25", Render(12.25m));
      // dates render as milliseconds since the Unix epoch, so one day after it gives 86400000
      Assert.Equal("new Date(86400000)", Render(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc)));
      // a two-dimensional array becomes nested arrays, one per row
      Assert.Equal("[[1,2],[3,4]]", Render(new[,] { { 1, 2 }, { 3, 4 } }));
    }

    [Fact]
    public void RefusesValuesThatJavascriptCannotHold()
    {
      // one past 2^53 is refused in either sign for long, and under a separate code for ulong
      Assert.StartsWith("[EXC-OG-000]", Assert.Throws<CsoGatewayException>(() => Render(9007199254740993L)).Message);
      Assert.StartsWith("[EXC-OG-000]", Assert.Throws<CsoGatewayException>(() => Render(-9007199254740993L)).Message);
      Assert.StartsWith("[EXC-OG-001]", Assert.Throws<CsoGatewayException>(() => Render(9007199254740993UL)).Message);
      // this decimal needs 28 fractional digits, more than a double keeps, so it is refused rather
      // than rounded
      Assert.StartsWith("[EXC-OG-002]", Assert.Throws<CsoGatewayException>(() => Render(1.0000000000000000000000000001m)).Message);
      // a type with no [CsoGeneratedType] and no native mapping is refused
      Assert.StartsWith("[EXC-OG-003]", Assert.Throws<CsoGatewayException>(() => Render(new Undecorated())).Message);
    }

    [Fact]
    public void RendersCreationStringsThatRunAsJavascript()
    {
      Assert.Equal("'line1\\r\\nline2'", Render("line1\r\nline2"));
      Assert.Equal("'\\u003c/script> ends a script\\u2028'", Render("</script> ends a script\u2028"));
      Assert.Equal("'00000000-0000-0000-0000-000000000000'", Render(Guid.Empty));
      Assert.Equal("[42]", Render(new[] { 42 }));
      // the last five arguments follow the generated constructor's order Shift, Badge, Codes,
      // Skills, Name: the TimeSpan puts all of its 2 s in the millisecond slot, the unset Guid is
      // all zeros, and the unset list and name are null
      Assert.EndsWith("new CsoGateway.System.TimeSpan(0,0,0,0,2000),'00000000-0000-0000-0000-000000000000',[42],null,null)",
        Render(new Employee { Shift = TimeSpan.FromSeconds(2), Codes = new[] { 42 } }));
    }

    [Fact]
    public void TrappedErrorStaysInItsScript()
    {
      Render(0L); // the library reads its settings before the page, as in a started site
      var gateway = new ObjectGateway { Page = new Page(), VariableNameOnClientSide = "trapped", TrapException = true, SourceObject = new StringBuilder("</script>") };
      // OnPreRender is protected and no page lifecycle runs here, so it is called through
      // reflection before rendering
      typeof(Control).GetMethod("OnPreRender", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gateway, new Object[] { EventArgs.Empty });
      var writer = new StringWriter();
      gateway.RenderControl(new HtmlTextWriter(writer));
      // with TrapException the conversion error becomes the string value of the variable, and the
      // </script> inside its message is escaped too, so the page's script block stays intact
      Assert.StartsWith("<script type=\"text/javascript\">var trapped = '[EXC-OG-003] Attempt to pass object (\\u003c/script>) in", writer.ToString());
    }

    [Fact]
    public void RendersNativeCollections()
    {
      var stack = new Stack();
      stack.Push(1);
      stack.Push(2);
      var genericStack = new Stack<Int32>(new[] { 1, 2 });
      var nameValues = new NameValueCollection { { "a", "1" }, { "a", "2" }, { "b", "3" }, { "c", null } };
      var strings = new StringDictionary { { "k", "v" } };

      Assert.Equal("new CsoGateway.Collections.List(1,2)", Render(new List<Int32> { 1, 2 }));
      Assert.Equal("new CsoGateway.Collections.List('a',1)", Render(new ArrayList { "a", 1 }));
      Assert.Equal("new CsoGateway.Collections.List(1,2)", Render(new LinkedList<Int32>(new[] { 1, 2 })));
      Assert.Equal("new CsoGateway.Collections.List(true,false)", Render(new BitArray(new[] { true, false })));
      Assert.Equal("new CsoGateway.Collections.Dictionary('a',1)", Render(new Dictionary<String, Int32> { { "a", 1 } }));
      Assert.Equal("new CsoGateway.Collections.Dictionary('a',1)", Render(new Hashtable { { "a", 1 } }));
      Assert.Equal("new CsoGateway.Collections.Dictionary('k','v')", Render(strings));
      // sorted collections emit their entries in key order, whatever order they were added in
      Assert.Equal("new CsoGateway.Collections.SortedList('a',1,'b',2)", Render(new SortedList { { "b", 2 }, { "a", 1 } }));
      Assert.Equal("new CsoGateway.Collections.SortedList('a',1,'b',2)", Render(new SortedList<String, Int32> { { "b", 2 }, { "a", 1 } }));
      Assert.Equal("new CsoGateway.Collections.SortedList('a',1,'b',2)", Render(new SortedDictionary<String, Int32> { { "b", 2 }, { "a", 1 } }));
      Assert.Equal("new CsoGateway.Collections.Queue(1,2)", Render(new Queue(new[] { 1, 2 })));
      Assert.Equal("new CsoGateway.Collections.Queue(1,2)", Render(new Queue<Int32>(new[] { 1, 2 })));
      // stacks list their values from the bottom up, in push order, the reverse of the order in
      // which .NET enumerates them
      Assert.Equal("new CsoGateway.Collections.Stack(1,2)", Render(stack));
      Assert.Equal("new CsoGateway.Collections.Stack(1,2)", Render(genericStack));
      // each key is followed by an array of all its values, so the two values of a are grouped and
      // the null value of c gives an empty array
      Assert.Equal("new CsoGateway.Collections.NameValueCollection('a',['1','2'],'b',['3'],'c',[])", Render(nameValues));
      // 1 d 1 h 1 min 1 s 1 ms is 86400000 + 3600000 + 60000 + 1000 + 1 = 90061001 ms, all put in
      // the millisecond slot
      Assert.Equal("new CsoGateway.System.TimeSpan(0,0,0,0,90061001)", Render(new TimeSpan(1, 1, 1, 1, 1)));
    }
  }
}
