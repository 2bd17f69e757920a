/*
 * Writes any ICollection as a CsoGateway.Collections.Queue constructor call, converting each
 * element recursively in the order CopyTo produces.
 */
using System;
using System.Collections;
using System.Text;
using ca.veltania.csogateway.Converters.Interfaces;

namespace ca.veltania.csogateway.Converters.Collections
{
    public class GenericQueueToClientSideConverter : IToClientSideConverter
    {
        public void RenderObjectInstantiation(object sourceObject, StringBuilder builder)
        {
            ICollection sourceCollection = (ICollection)sourceObject;
            builder.Append("new CsoGateway.Collections.Queue(");
            Object[] queueObjects = new object[sourceCollection.Count];
            // For a Queue<T>, CopyTo fills from head to tail, so the first argument is the item
            // that would be dequeued first.
            sourceCollection.CopyTo(queueObjects, 0);
            for (int i = 0; i < queueObjects.Length; i++)
            {
                ToClientSideMainConverter.RenderCsoCompatibleObject(queueObjects[i], builder);
                if (i < (queueObjects.Length - 1)) builder.Append(',');
            }
            builder.Append(')');
        }
    }
}
