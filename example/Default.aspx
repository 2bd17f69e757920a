<%@ Page Language="C#" %>
<%@ Import Namespace="System.Collections" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Collections.Specialized" %>
<script runat="server">
  protected void Page_Load(Object sender, EventArgs e)
  {
    if (IsPostBack)
    {
      return;
    }

    var ann = new Employee { Id = 1, Name = "Ann", Password = "secret", Role = Role.Manager, Skills = new List<String> { "C#", "JavaScript" },
      Shift = TimeSpan.FromHours(8), Hired = new DateTime(2010, 3, 1, 0, 0, 0, DateTimeKind.Utc), Salary = 1234.5m, Badge = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e") };
    var bob = new Employee { Id = 2, Name = "Bob", Role = Role.Developer };
    var stack = new Stack();
    stack.Push("bottom");
    stack.Push("top");

    EmployeeGateway.SourceObject = ann;
    OfficeGateway.SourceObject = new Office { City = "Montreal", Floor = 3 };
    ListGateway.SourceObject = new List<Int32> { 1, 2, 3 };
    DictionaryGateway.SourceObject = new Dictionary<Employee, String> { { ann, "lead" }, { bob, "member" } };
    SortedListGateway.SourceObject = new SortedList<String, Int32> { { "b", 2 }, { "a", 1 } };
    QueueGateway.SourceObject = new Queue<String>(new[] { "first", "last" });
    StackGateway.SourceObject = stack;
    NameValueGateway.SourceObject = new NameValueCollection { { "color", "red" }, { "color", "blue" } };
    BitArrayGateway.SourceObject = new BitArray(new[] { true, false });
    LinkedListGateway.SourceObject = new LinkedList<String>(new[] { "x", "y" });
    HashtableGateway.SourceObject = new Hashtable { { "key", "value" } };
    StringDictionaryGateway.SourceObject = new StringDictionary { { "name", "value" } };
    TrappedGateway.SourceObject = new System.Text.StringBuilder("not cso-compatible");
  }
</script>
<!DOCTYPE html>
<html>
<head>
  <title>CSO Gateway example</title>
</head>
<body>
  <form id="ExampleForm" runat="server">
    <h1>CSO Gateway example</h1>
    <p>The server-side objects of this page are JavaScript objects in the browser: employee, office, list, dictionary,
      sortedList, queue, stack, nameValues, bits, linkedList, hashtable, stringDictionary and trapped.</p>
    <cso:Importer ID="Imports" runat="server" MsAjaxLibraryVersion="v3_5" />
    <cso:ObjectGateway ID="EmployeeGateway" runat="server" VariableNameOnClientSide="employee" />
    <cso:ObjectGateway ID="OfficeGateway" runat="server" VariableNameOnClientSide="office" />
    <cso:ObjectGateway ID="ListGateway" runat="server" VariableNameOnClientSide="list" />
    <cso:ObjectGateway ID="DictionaryGateway" runat="server" VariableNameOnClientSide="dictionary" />
    <cso:ObjectGateway ID="SortedListGateway" runat="server" VariableNameOnClientSide="sortedList" />
    <cso:ObjectGateway ID="QueueGateway" runat="server" VariableNameOnClientSide="queue" />
    <cso:ObjectGateway ID="StackGateway" runat="server" VariableNameOnClientSide="stack" />
    <cso:ObjectGateway ID="NameValueGateway" runat="server" VariableNameOnClientSide="nameValues" />
    <cso:ObjectGateway ID="BitArrayGateway" runat="server" VariableNameOnClientSide="bits" />
    <cso:ObjectGateway ID="LinkedListGateway" runat="server" VariableNameOnClientSide="linkedList" />
    <cso:ObjectGateway ID="HashtableGateway" runat="server" VariableNameOnClientSide="hashtable" />
    <cso:ObjectGateway ID="StringDictionaryGateway" runat="server" VariableNameOnClientSide="stringDictionary" />
    <cso:ObjectGateway ID="TrappedGateway" runat="server" VariableNameOnClientSide="trapped" TrapException="true" />
    <asp:Button ID="PostBack" runat="server" Text="Post back" />
  </form>
</body>
</html>
