/*
 * Writes a NameValueCollection as a CsoGateway.Collections.NameValueCollection constructor call.
 * Its arguments alternate between a key and a JavaScript array literal holding all the values
 * stored under that key.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using ca.veltania.csogateway.Converters.Interfaces;

namespace ca.veltania.csogateway.Converters.Collections
{
    public class NameValueCollectionToClientSideConverter : IToClientSideConverter
    {
        public void RenderObjectInstantiation(object sourceObject, StringBuilder builder)
        {
            NameValueCollection nvCollection = (NameValueCollection)sourceObject;
            builder.Append("new CsoGateway.Collections.NameValueCollection(");
            for (int i = 0; i < nvCollection.Keys.Count; i++)
            {
                ToClientSideMainConverter.RenderCsoCompatibleObject(nvCollection.Keys[i], builder);
                builder.Append(",[");
                // GetValues returns null when a key holds no values, for example after Add(key,
                // null) on a new key, and the fallback then renders it as []. A key k with values
                // x and y gives k followed by [x,y].
                String[] valueArray = nvCollection.GetValues(i) ?? new String[0];
                for (int j = 0; j < valueArray.Length; j++)
                {
                    ToClientSideMainConverter.RenderCsoCompatibleObject(valueArray[j], builder);
                    if (j < (valueArray.Length - 1))
                    {
                        builder.Append(',');
                    }
                }
                builder.Append(']');                
                if (i < (nvCollection.Keys.Count - 1))
                {
                    builder.Append(',');
                }
            }
            builder.Append(")");
        }
    }
}
