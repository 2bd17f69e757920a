/*
 * Writes any ICollection as a CsoGateway.Collections.List constructor call. The elements are first
 * copied to an array, since ICollection has no indexer, and each is then converted recursively in
 * copy order.
 */
using System;
using System.Collections;
using System.Text;
using ca.veltania.csogateway.Converters.Interfaces;

namespace ca.veltania.csogateway.Converters.Collections
{
    public class LinkedListCollectionToClientSideConverter : IToClientSideConverter
    {
        public void RenderObjectInstantiation(object sourceObject, StringBuilder builder)
        {
            ICollection sourceCollection = (ICollection)sourceObject;
            Object[] sourceObjectArray = new object[sourceCollection.Count];
            sourceCollection.CopyTo(sourceObjectArray, 0);
            builder.Append("new CsoGateway.Collections.List(");
            for (int i = 0; i < sourceObjectArray.Length; i++)
            {
                ToClientSideMainConverter.RenderCsoCompatibleObject(sourceObjectArray[i], builder);
                // Commas go only between elements, so an empty collection gives an empty argument
                // list.
                if (i < (sourceObjectArray.Length - 1)) builder.Append(',');
            }
            builder.Append(')');
        }
    }
}
