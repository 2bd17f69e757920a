/*
 * Writes an IDictionary as a CsoGateway.Collections.SortedList constructor call whose arguments
 * alternate each key and its value, both converted recursively.
 */
using System;
using System.Collections;
using System.Text;
using ca.veltania.csogateway.Converters.Interfaces;

namespace ca.veltania.csogateway.Converters.Collections
{
    public class SortedListToClientSideConverter : IToClientSideConverter
    {
        public void RenderObjectInstantiation(object sourceObject, StringBuilder builder)
        {
            IDictionary sortedListObject = (IDictionary)sourceObject;
            Object[] sortedListKeys = new object[sortedListObject.Count];
            Object[] sortedListValues = new object[sortedListObject.Count];
            // For a SortedList, Keys and Values are both in key order, so index i pairs a key with
            // its own value and the output stays sorted. Keys 2 and 1 added in that order are
            // written with 1 first.
            sortedListObject.Keys.CopyTo(sortedListKeys, 0);
            sortedListObject.Values.CopyTo(sortedListValues, 0);

            builder.Append("new CsoGateway.Collections.SortedList(");
            for (int i = 0; i < sortedListObject.Count; i++)
            {
                ToClientSideMainConverter.RenderCsoCompatibleObject(sortedListKeys[i], builder);
                builder.Append(',');
                ToClientSideMainConverter.RenderCsoCompatibleObject(sortedListValues[i], builder);
                if (i < (sortedListObject.Count - 1))
                {
                    builder.Append(',');
                }
            }
            builder.Append(')');
        }
    }
}
