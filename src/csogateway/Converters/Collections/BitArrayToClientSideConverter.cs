/*
 * Writes a BitArray as a CsoGateway.Collections.List constructor call whose arguments are the bits
 * in index order, as JavaScript true/false literals.
 */
using System.Collections;
using System.Text;
using ca.veltania.csogateway.Converters.Interfaces;

namespace ca.veltania.csogateway.Converters.Collections
{
    public class BitArrayToClientSideConverter : IToClientSideConverter
    {
        public void RenderObjectInstantiation(object sourceObject, StringBuilder builder)
        {
            BitArray sourceCollection = (BitArray)sourceObject;
            builder.Append("new CsoGateway.Collections.List(");
            for (int i = 0; i < sourceCollection.Count; i++)
            {
                if (sourceCollection.Get(i))
                    builder.Append("true");
                else
                    builder.Append("false");
                // Commas go only between items: bits 1,0 give List(true,false), and an empty
                // BitArray gives List().
                if (i < (sourceCollection.Count - 1)) builder.Append(',');
            }
            builder.Append(')');
        }
    }
}
