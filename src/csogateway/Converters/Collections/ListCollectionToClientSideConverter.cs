/*
 * Writes an IList as a CsoGateway.Collections.List constructor call, reading elements by index and
 * converting each one recursively through ToClientSideMainConverter.
 */
using System.Collections;
using System.Text;
using ca.veltania.csogateway.Converters.Interfaces;

namespace ca.veltania.csogateway.Converters.Collections
{
    public class ListCollectionToClientSideConverter : IToClientSideConverter
    {
        public void RenderObjectInstantiation(object sourceObject, StringBuilder builder)
        {
            IList sourceCollection = (IList)sourceObject;
            builder.Append("new CsoGateway.Collections.List(");
            for (int i = 0; i < sourceCollection.Count; i++)
            {
                ToClientSideMainConverter.RenderCsoCompatibleObject(sourceCollection[i], builder);
                if (i < (sourceCollection.Count - 1)) builder.Append(',');
            }
            builder.Append(')');
        }
    }
}
