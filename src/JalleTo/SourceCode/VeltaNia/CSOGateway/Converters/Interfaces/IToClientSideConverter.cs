using System;
using System.Text;
using ca.veltania.csogateway.DOM;

namespace ca.veltania.csogateway.Converters.Interfaces
{
    public interface IToClientSideConverter
    {
        void RenderObjectInstantiation(Object sourceObject, StringBuilder builder);
    }
}
