/*
 * Defines a single method that renders an object's instantiation into a caller-supplied
 * StringBuilder.
 */
using System;
using System.Text;

namespace ca.veltania.csogateway.Converters.Interfaces
{
    public interface IToClientSideConverter
    {
        void RenderObjectInstantiation(Object sourceObject, StringBuilder builder);
    }
}
