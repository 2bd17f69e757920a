/*
 * Exception whose message is the catalog entry's id in brackets, then its text with the string
 * arguments filled in. For example, L_002 with type T gives "[ERR-L-002] Type: T. ..."; too few
 * arguments makes String.Format throw.
 */
using System;

namespace ca.veltania.csogateway
{
    public class CsoGatewayError : Exception
    {
        private CsoGatewayError() { }

        internal CsoGatewayError(ErrorMessage eMessage, params string[] stringArgs)
            : base("[" + eMessage.id + "] " + String.Format(eMessage.message, stringArgs))
        {
        
        }

        internal CsoGatewayError(ErrorMessage eMessage, Exception innerException, params string[] stringArgs)
            : base("[" + eMessage.id + "] " + String.Format(eMessage.message, stringArgs), innerException)
        {

        }
    }
}
