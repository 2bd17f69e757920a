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
            Object[] queueObjects = sourceCollection.ToArray();
            for (int i = queueObjects.Length - 1; i >= 0; i--)
            {
                ToClientSideMainConverter.RenderCsoCompatibleObject(queueObjects[i], builder);
                if (i > 0) builder.Append(',');
            }
            builder.Append(')');
        }
    }
}
