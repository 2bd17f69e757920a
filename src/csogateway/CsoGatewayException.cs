/*
 * The message text is built as "[id] message", with the message formatted using the string
 * arguments. For example, id X with 'Bad {0}' and 'y' gives '[X] Bad y'.
 */
using System;

namespace ca.veltania.csogateway
{
  public class CsoGatewayException : Exception
  {
    internal CsoGatewayException()
    {
    }

    internal CsoGatewayException(ExceptionMessage eMessage, params String[] stringArgs) : base(String.Concat("[", eMessage.id, "] ", String.Format(eMessage.message, (Object[]) stringArgs)))
    {
    }

    internal CsoGatewayException(ExceptionMessage eMessage, Exception innerException, params String[] stringArgs) : base(String.Concat("[", eMessage.id, "] ", String.Format(eMessage.message, (Object[]) stringArgs)), innerException)
    {
    }
  }
}
