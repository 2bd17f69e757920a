/*
 * Id and text pair, constructible only from inside the class.
 */
namespace ca.veltania.csogateway
{
    class WarningMessage
    {
        internal string id, message;

        private WarningMessage(string i, string m)
        {
            id = i;
            message = m;
        }
    }
}
