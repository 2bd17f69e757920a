/*
 * Writes any IDictionary as a CsoGateway.Collections.Dictionary constructor call, with keys and
 * values interleaved in one flat argument list. Each key and value is converted recursively
 * through ToClientSideMainConverter.
 */
using System;
using System.Collections;
using System.Text;
using ca.veltania.csogateway.Converters.Interfaces;

namespace ca.veltania.csogateway.Converters.Collections
{
    public class DictionaryToClientSideConverter : IToClientSideConverter
    {
        public void RenderObjectInstantiation(object sourceObject, StringBuilder builder)
        {
            IDictionary sourceCollection = (IDictionary)sourceObject;
            Object[] dictionaryKeyObjects = new object[sourceCollection.Count];
            Object[] dictionaryValueObjects = new object[sourceCollection.Count];
            // Keys and Values are copied separately; for the standard dictionaries both enumerate
            // in the same order, so index i pairs a key with its value. For example, a=1, b=2
            // becomes four arguments: a, 1, b, 2.
            sourceCollection.Keys.CopyTo(dictionaryKeyObjects, 0);
            sourceCollection.Values.CopyTo(dictionaryValueObjects, 0);

            builder.Append("new CsoGateway.Collections.Dictionary(");
            for (int i = 0; i < sourceCollection.Count; i++)
            {
                ToClientSideMainConverter.RenderCsoCompatibleObject(dictionaryKeyObjects[i], builder);
                builder.Append(',');
                ToClientSideMainConverter.RenderCsoCompatibleObject(dictionaryValueObjects[i], builder);
                if (i < (sourceCollection.Count - 1))
                {
                    builder.Append(',');
                }
            }
            builder.Append(')');
        }
    }
}
