/*
 * Writes an ICollection as a CsoGateway.Collections.Stack constructor call, emitting the copied
 * elements from last to first.
 */
using System;
using System.Collections;
using System.Text;
using ca.veltania.csogateway.Converters.Interfaces;

namespace ca.veltania.csogateway.Converters.Collections
{
    public class GenericStackToClientSideConverter : IToClientSideConverter
    {
        public void RenderObjectInstantiation(object sourceObject, StringBuilder builder)
        {
            ICollection sourceCollection = (ICollection)sourceObject;
            builder.Append("new CsoGateway.Collections.Stack(");
            Object[] genericStackObjects = new object[sourceCollection.Count];
            sourceCollection.CopyTo(genericStackObjects, 0);
            // For a Stack<T>, CopyTo puts the top at index 0, so the backward walk writes the
            // bottom first. Pushes of 1, 2, 3 produce the arguments 1,2,3.
            for (int i = genericStackObjects.Length - 1; i >= 0; i--)
            {
                ToClientSideMainConverter.RenderCsoCompatibleObject(genericStackObjects[i], builder);
                if (i > 0) builder.Append(',');
            }
            builder.Append(')');
        }
    }
}
