/*
 * Writes a TimeSpan as a client CsoGateway.System.TimeSpan built from milliseconds alone,
 * formatted with invariant culture. Sub-millisecond ticks are truncated toward zero, so 1.5 s plus
 * 0.7 ms gives (0,0,0,0,1500).
 */
using System;
using System.Text;
using System.Globalization;
using ca.veltania.csogateway.Converters.Interfaces;

namespace ca.veltania.csogateway.Converters.System
{
    public class TimeSpanToClientSideConverter : IToClientSideConverter
    {
        public void RenderObjectInstantiation(object sourceObject, StringBuilder builder)
        {
            TimeSpan ts = (TimeSpan)sourceObject;
            builder.Append(String.Format("new CsoGateway.System.TimeSpan(0,0,0,0,{0})",
                Convert.ToInt64(Math.Truncate(ts.TotalMilliseconds)).ToString("D", CultureInfo.InvariantCulture)));
        }
    }
}
