/*
 * Serves three query-string commands over HTTP. 'import' returns JavaScript, either for a library
 * file ending in .js or for a generated type named in a descriptor; in the descriptor case, Loader
 * first creates the type if it does not yet exist. 'view' returns an HTML page showing which
 * client-side type a server-side type maps to, plus its generated source or a link to its library
 * file. 'reset=all' calls Loader.reset. A request without exactly one parameter, or with an
 * unknown command, raises a CsoGatewayException.
 */
using System;
using System.Web;
using ca.veltania.csogateway;
using ca.veltania.csogateway.Reflection;

namespace ca.veltania.csogateway
{
  public class ImporterHttpHandler : IHttpHandler
  {
    private String[] commandList = {importTypeCmdName, viewCsoTypeForCmdName, resetCmdName};
    
    private const String importTypeCmdName = "import";
    private const String viewCsoTypeForCmdName = "view";
    private const String resetCmdName = "reset";

    /// <summary>
    /// The handler holds no per-request fields, so one instance can serve many requests.
    /// </summary>
    public Boolean IsReusable
    {
      get { return true; }
    }

    public void ProcessRequest(HttpContext context)
    {
      // Requests with no parameters, or with more than one, are rejected before any command name
      // is examined, even when one of them is valid.
      if (context.Request.QueryString.Count != 1)
      {
        throw new CsoGatewayException(ExceptionMessage.I_000);
      }

      if (context.Request.QueryString[ImporterHttpHandler.importTypeCmdName] != null)
      {
        var fileNameOrCsoTypeName = context.Request.QueryString[ImporterHttpHandler.importTypeCmdName];

        String scriptToSendDown = null;
        // Any other value is a descriptor; DependencyGraph extracts from it both the client type
        // name and the assembly-qualified server type name.
        if (fileNameOrCsoTypeName.EndsWith(".js"))
        {
          scriptToSendDown = Loader.getScriptForFileName(fileNameOrCsoTypeName);
        }
        else
        {
          var typeName = DependencyGraph.CsoGeneratedTypeNameInDescriptor(fileNameOrCsoTypeName);
          var typeAssemblyName = DependencyGraph.AssemblyQualifiedNameInCsoGeneratedTypeDescriptor(fileNameOrCsoTypeName);

          if (!Loader.csoTypeExist(typeName))
          {
            // throwOnError is true and ignoreCase is false, so an unloadable server type name
            // throws here rather than passing null to createCsoGeneratedType.
            var typeToLoad = Type.GetType(typeAssemblyName, true, false);
            Loader.createCsoGeneratedType(typeToLoad);
          }

          scriptToSendDown = Loader.getScriptForTypeName(typeName);
        }

        context.Response.ClearHeaders();
        // Only the browser, not shared caches, may keep the script, and it expires after 60
        // minutes.
        context.Response.Cache.SetExpires(DateTime.Now.AddMinutes(60));
        context.Response.CacheControl = "private";
        context.Response.ContentType = "text/javascript";
        context.Response.Write(scriptToSendDown);
        context.Response.End();
      }
      else if (context.Request.QueryString[ImporterHttpHandler.viewCsoTypeForCmdName] != null)
      {
        var resultMessage = String.Empty;
        var sourceCode = String.Empty;
        var typeName = context.Request.QueryString[viewCsoTypeForCmdName];
        // Without an assembly-qualified name, Type.GetType searches only the calling assembly and
        // the core library. Each loaded assembly is therefore tried in turn, and the first match
        // wins.
        var aType = Type.GetType(typeName);

        if (aType == null)
        {
          var assemblies = AppDomain.CurrentDomain.GetAssemblies();
          for (var ctr = 0; ctr < assemblies.Length; ctr++)
          {
            aType = assemblies[ctr].GetType(typeName);
            if (aType != null)
            {
              break;
            }
          }
        }

        if (aType != null)
        {
          if (Loader.javascriptPrimitiveTypeExistFor(aType) || Loader.javascriptPredefinedCoreObjectExistFor(aType))
          {
            resultMessage = String.Format("Type '{0}' maps to a javascript primitive type or a javascript predefined core object", aType.FullName);
          }
          else
          {
            // A Nullable<T> whose T is cso-ready is reported as T.
            if (Loader.isNullableOfCsoReadyType(aType))
            {
              aType = aType.GetGenericArguments()[0];
            }

            if (Loader.isCsoReady(aType))
            {
              Loader.createCsoGeneratedType(aType);
            }

            if (Loader.csoTypeExistFor(aType))
            {
              resultMessage = String.Format("Server side: '{1}'<br />Client side: '{0}'", Loader.getCsoTypeForType(aType).FullTypeName, aType.AssemblyQualifiedName);
              if (Loader.csoGeneratedTypeExistFor(aType))
              {
                var generatedType = (CsoGeneratedType) Loader.getCsoTypeForType(aType);
                sourceCode = generatedType.SourceCode;
              }
              else
              {
                var nativeType = (CsoNativeType) Loader.getCsoTypeForType(aType);
                // Native types have no generated source, so the page links to the import command
                // with the name of the library script file that holds the type.
                sourceCode = String.Format("<a href=\"csogateway.axd?import={0}\">View Source Code</a>", nativeType.ScriptFileInfo.FileName);
              }
            }
            else
            {
              resultMessage = String.Format("Type '{0}' is not cso-compatible.", aType.FullName);
            }
          }
        }
        else
        {
          resultMessage = String.Format("Cannot find type '{0}'.", HttpUtility.HtmlEncode(typeName));
        }

        context.Response.ClearHeaders();
        context.Response.CacheControl = "private";
        context.Response.ContentType = "text/html";
        context.Response.Write(String.Format("<html><body><h3>{0}</h3><br /><br /><pre>{1}</pre></body></html>", resultMessage, sourceCode));
        context.Response.End();
      }
      else if (context.Request.QueryString[ImporterHttpHandler.resetCmdName] != null)
      {
        var cmdName = context.Request.QueryString[resetCmdName];
        String logResult = null;

        // 'all' is the only recognized sub-command; any other value is HTML-encoded before being
        // echoed in the page.
        if (cmdName == "all")
        {
          Loader.reset();
          logResult = "All CsoTypes were flushed.";
        }
        else
        {
          logResult = String.Format("Unrecognized sub-command: {0}", HttpUtility.HtmlEncode(cmdName));
        }

        context.Response.ClearHeaders();
        context.Response.CacheControl = "private";
        context.Response.ContentType = "text/html";
        context.Response.Write(String.Format("<html><body><h3>{0}</h3><br /><br /></body></html>", logResult));
        context.Response.End();
      }
      else
      {
        throw new CsoGatewayException(ExceptionMessage.I_001, String.Join(",", commandList));
      }
    }
  }
}
