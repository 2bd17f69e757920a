/*
 * Emits the script tags a page needs for client-side objects: an optional Microsoft Ajax library,
 * then the gateway's global functions file, then each script recorded in the request's dependency
 * graph. The graph from earlier requests is carried in control state. LoadControlState keeps it,
 * and SaveControlState merges it into the current request's graph and stores the result, so
 * scripts needed on an earlier postback keep being emitted. Gateway-served names go through the
 * csogateway.axd handler with a url-encoded import value; other descriptors are written as given.
 */
using System;
using System.Web.UI;
using System.Collections.Generic;
using ca.veltania.csogateway.Reflection;

namespace ca.veltania.csogateway.Controls
{
    [ToolboxData("<{0}:Importer runat=\"server\"></{0}:Importer>")]
    public class Importer : Control
    {
        // cache of dependency graph from previous http request
        DependencyGraph previousDependencyGraph;
        /// <summary>
        /// Render reads only this setting to decide on the Ajax import; the enum default, None,
        /// imports nothing.
        /// </summary>
        MicrosoftAjaxLibraryVersion msAjaxLibraryVersion;
        bool importMsAjaxScripts;

        public MicrosoftAjaxLibraryVersion MsAjaxLibraryVersion
        {
            get { return msAjaxLibraryVersion; }
            set { msAjaxLibraryVersion = value; }
        }

        [Obsolete("Use Importer.MsAjaxLibraryVersion property instead.")]
        public bool ImportMsAjaxScripts
        {
            get { return importMsAjaxScripts; }
            set { importMsAjaxScripts = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Without this registration the page would not call LoadControlState and
            // SaveControlState, and the dependency graph would be lost between postbacks.
            this.Page.RegisterRequiresControlState(this);
        }

        protected override void LoadControlState(object savedState)
        {
            this.previousDependencyGraph = (DependencyGraph)savedState;
        }

        protected override object SaveControlState()
        {
            // Merging makes the saved graph the union of every request so far. The page calls this
            // before Render, so Render also emits the merged graph.
            if (this.previousDependencyGraph != null)
                DependencyGraph.ForCurrentHttpRequest.Merge(this.previousDependencyGraph);

            return DependencyGraph.ForCurrentHttpRequest;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write(writer.NewLine);

            // import the ms ajax library if version is supplied
            if (this.msAjaxLibraryVersion == MicrosoftAjaxLibraryVersion.v1_0
                || this.msAjaxLibraryVersion == MicrosoftAjaxLibraryVersion.v3_5)
            {
                writer.Write("<script type=\"text/javascript\" src=\"csogateway.axd?import=");
                if (this.msAjaxLibraryVersion == MicrosoftAjaxLibraryVersion.v1_0)
                {
                    // The version prefix is written unencoded, directly before the url-encoded
                    // file name, so the import value is the prefix followed by MicrosoftAjax.js.
                    writer.Write("_1._0._61025._0.");
                }
                else
                {
                    writer.Write("_3._5._0._0._3._5._30729._1.");
                }
                writer.Write(this.Page.Server.UrlEncode(msAjaxScriptsFilename));
                writer.Write("\"></script>");
                writer.Write(writer.NewLine);
            }

            // import the csogateway global functions file
            writer.Write("<script type=\"text/javascript\" src=\"csogateway.axd?import=");
            writer.Write(this.Page.Server.UrlEncode(csoGatewayGlobalFunctionsFilename));
            writer.Write("\"></script>");
            writer.Write(writer.NewLine);

            List<DependencyGraph.ScriptDescriptor> order = DependencyGraph.ForCurrentHttpRequest.generateTopologicalOrder();

            // The topological list is walked from its last entry to its first, so the last
            // descriptor returned is the first tag on the page.
            for (int i = order.Count - 1; i >= 0; i--)
            {
                writer.Write("<script type=\"text/javascript\" src=\"");
                if (order[i].descriptorType == DependencyGraph.DescriptorType.CsoGeneratedTypeName
                    || order[i].descriptorType == DependencyGraph.DescriptorType.CsoNativeScriptFile)
                {
                    writer.Write("csogateway.axd?import=");
                    writer.Write(this.Page.Server.UrlEncode(order[i].descriptor));
                }
                else
                {
                    // Descriptors of other kinds go into the src attribute raw, without
                    // url-encoding.
                    writer.Write(order[i].descriptor);
                }
                writer.Write("\"></script>");
                writer.Write(writer.NewLine);
            }
        }

        #region Privates
        static readonly string msAjaxScriptsFilename = "MicrosoftAjax.js";
        static readonly string csoGatewayGlobalFunctionsFilename = "CsoGatewayGlobalFunctions.js";
        #endregion

        public enum MicrosoftAjaxLibraryVersion
        {
            None,
            v1_0,
            v3_5
        }
    }
}
