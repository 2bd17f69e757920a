/*
 * Writes a non-generic Stack as a CsoGateway.Collections.Stack constructor call, converting each
 * item recursively.
 */
using System;
using System.Collections;
using System.Text;
using ca.veltania.csogateway.Converters.Interfaces;

namespace ca.veltania.csogateway.Converters.Collections
{
    public class StackToClientSideConverter : IToClientSideConverter
    {
        public void RenderObjectInstantiation(object sourceObject, StringBuilder builder)
        {
            Stack sourceCollection = (Stack)sourceObject;
            builder.Append("new CsoGateway.Collections.Stack(");
            Object[] stackObjects = sourceCollection.ToArray();
            // ToArray lists the top item first, so the reverse walk writes the bottom first;
            // pushing a and then b produces a,b.
            for (int i = stackObjects.Length - 1; i >= 0; i--)
            {
                ToClientSideMainConverter.RenderCsoCompatibleObject(stackObjects[i], builder);
                if (i > 0) builder.Append(',');
            }
            builder.Append(')');
        }
    }
}
