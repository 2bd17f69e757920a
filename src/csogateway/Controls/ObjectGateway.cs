/*
 * Publishes a server-side object to the page as a JavaScript variable. In PreRender,
 * ToClientSideMainConverter turns the source object into a script expression, and Render writes it
 * as a var declaration inside a script tag. The expression is kept in control state, so a postback
 * reuses the cached string unless SourceObject was assigned, which clears the cache and forces a
 * new conversion. With TrapException set, a conversion failure yields the exception message as a
 * JavaScript string instead of propagating.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Text;
using System;

namespace ca.veltania.csogateway.Controls
{
    [DefaultProperty("VariableNameOnClientSide")]
    [ToolboxData("<{0}:ObjectGateway runat=server></{0}:ObjectGateway>")]
    public class ObjectGateway : WebControl
    {
        // the creation string of the source object - created from source object
        private string objectCreationString;

        private string variableNameOnClientSide;
        private object sourceObject;
        private bool trapException;

        #region Properties
        public string VariableNameOnClientSide
        {
            get { return variableNameOnClientSide; }
            set { variableNameOnClientSide = value; }
        }
        public object SourceObject
        {
            get { return sourceObject; }
            set
            {
                sourceObject = value;
                // Clearing the cache makes the next PreRender rebuild the string, even on a
                // postback.
                this.invalidateCachedObjectCreationString();
            }
        }

        [DefaultValue(false)]
        public bool TrapException
        {
            get { return trapException; }
            set { trapException = value; }
        }
        #endregion

        #region Control State
        protected override void OnInit(EventArgs e)
        {
            // Registration is what makes the page call LoadControlState and SaveControlState for
            // this control.
            this.Page.RegisterRequiresControlState(this);
            base.OnInit(e);
        }

        protected override void LoadControlState(object savedState)
        {
            this.objectCreationString = (string)savedState;
        }

        protected override object SaveControlState()
        {
            return this.objectCreationString;
        }

        private void invalidateCachedObjectCreationString()
        {
            this.objectCreationString = null;
        }

        #endregion

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // On first load the string is always built. On a postback it is rebuilt only if no
            // cached value was restored or SourceObject was set this request. For example, a
            // postback with a restored string and no new SourceObject skips conversion and
            // re-emits the old value.
            if (this.Page.IsPostBack == false || this.objectCreationString == null)
            {
                StringBuilder stringBuilder = new StringBuilder();
                if (this.trapException == false)
                {
                    ToClientSideMainConverter.RenderCsoCompatibleObject(this.SourceObject, stringBuilder);
                    this.objectCreationString = stringBuilder.ToString();
                }
                else
                {
                    try
                    {
                        ToClientSideMainConverter.RenderCsoCompatibleObject(this.SourceObject, stringBuilder);
                        this.objectCreationString = stringBuilder.ToString();
                    }
                    catch (Exception ex)
                    {
                        // Discards any partial output from the failed conversion, so the result is
                        // only the rendered message.
                        stringBuilder.Length = 0;
                        // A null message falls back to an empty string, so the client variable
                        // still receives a string value.
                        ToClientSideMainConverter.RenderString(ex.Message ?? String.Empty, stringBuilder);
                        this.objectCreationString = stringBuilder.ToString();
                    }
                }
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<script type=\"text/javascript\">");
            writer.Write("var " + this.variableNameOnClientSide + " = ");
            writer.Write(this.objectCreationString);
            writer.Write(";");
            writer.Write("</script>");
        }        
    }
}
