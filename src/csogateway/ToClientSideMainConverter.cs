/*
 * Writes .NET values into a StringBuilder as JavaScript expression text. RenderObject picks one
 * renderer per value by testing its runtime type in a fixed order: null, string or char, Boolean,
 * integer types, Single, Double, Decimal, DateTime, arrays, Guid, types Loader knows as generated
 * or native, and finally cso-ready types, which get a generated type created and are rendered
 * again. Arrays and generated-type property values recurse back into RenderObject. Each generated
 * or native type met along the way is passed to the current request's dependency graph.
 */
using System;
using System.Text;
using System.Globalization;

using ca.veltania.csogateway.Configuration;
using ca.veltania.csogateway.Converters.Interfaces;
using ca.veltania.csogateway.Reflection;

namespace ca.veltania.csogateway
{
  public class ToClientSideMainConverter : IToClientSideConverter
  {
    public static readonly DateTime JAN_1_1970_UTC = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Lets this class act as an IToClientSideConverter by forwarding to the static entry point.
    /// </summary>
    public void RenderObjectInstantiation(object sourceObj, StringBuilder builder)
    {
      RenderCsoCompatibleObject(sourceObj, builder);
    }

    public static void RenderCsoCompatibleObject(object csoCompatibleObject, StringBuilder builder)
    {
      RenderObject(csoCompatibleObject, builder);
    }

    internal static void RenderString(String s, StringBuilder builder)
    {
      builder.Append("'");

      for (var ctr = 0; ctr < s.Length; ctr++)
      {
        if (s[ctr] == '\\')
        {
          builder.Append("\\\\");
        }
        else if (s[ctr] == '\'')
        {
          builder.Append("\\'");
        }
        else if (s[ctr] == '\"')
        {
          builder.Append("\\\"");
        }
        else if (s[ctr] == '\r')
        {
          builder.Append("\\r");
        }
        else if (s[ctr] == '\n')
        {
          builder.Append("\\n");
        }
        else if (s[ctr] == '<' || s[ctr] == '\u2028' || s[ctr] == '\u2029')
        {
          builder.Append("\\u").Append(((Int32) s[ctr]).ToString("x4", CultureInfo.InvariantCulture));
        }
        else
        {
          builder.Append(s[ctr]);
        }
      }

      builder.Append("'");
    }

    private static void RenderBoolean(Boolean b, StringBuilder builder)
    {
      if (b)
      {
        builder.Append("true");
      }
      else
      {
        builder.Append("false");
      }
    }

    private static void RenderInteger(Object obj, StringBuilder builder)
    {
      // UInt32 needs its own branch because values above Int32.MaxValue, such as 4000000000, would
      // overflow Convert.ToInt32. The other types reaching here all fit in Int32.
      if (obj is UInt32)
      {
        builder.Append(Convert.ToUInt32(obj).ToString("D", CultureInfo.InvariantCulture));
      }
      else
      {
        builder.Append(Convert.ToInt32(obj).ToString("D", CultureInfo.InvariantCulture));
      }
    }

    private static void RenderLongInteger(Object obj, StringBuilder builder)
    {
      if (obj is Int64)
      {
        var int64 = (Int64) obj;

        if (ConfigurationProxy.Instance.CsoGatewayConfig.ToClientSideConfig.ExceptionOnPrecisionLossInt64)
        {
          // 9007199254740992 is 2^53. Beyond ±2^53, a JavaScript number (an IEEE double) cannot
          // hold every integer, so 9007199254740993 would be read back as 9007199254740992. The
          // bound itself is accepted.
          if ((int64 < -9007199254740992L) || (int64 > 9007199254740992L))
          {
            throw new CsoGatewayException(ExceptionMessage.OG_000, int64.ToString("D", CultureInfo.InvariantCulture));
          }
        }

        builder.Append(int64.ToString("D", CultureInfo.InvariantCulture));
      }
      else
      {
        // RenderObject calls this only for Int64 and UInt64, so this branch is UInt64, and only
        // the upper bound applies.
        var uint64 = (UInt64) obj;

        if (ConfigurationProxy.Instance.CsoGatewayConfig.ToClientSideConfig.ExceptionOnPrecisionLossUInt64)
        {
          if (uint64 > 9007199254740992UL)
          {
            throw new CsoGatewayException(ExceptionMessage.OG_001, uint64.ToString("D", CultureInfo.InvariantCulture));
          }
        }

        builder.Append(uint64.ToString("D", CultureInfo.InvariantCulture));
      }
    }

    private static void RenderFloat(Object obj, StringBuilder builder)
    {
      // usually, a float representation doesn't have more than 9-digits of total precision.
      // That means 123.456789 can serialize properly and be rounded properly when de-serializing.
      // Values such as 999.99999123 may not serialize properly if we rely on a %.9G type serialization 
      // because it is > 9 digits of total precision
      var sValue = ((Single) obj).ToString("R", CultureInfo.InvariantCulture);

      // NaN and the infinities become JavaScript's Number constants. sValue is used only for
      // finite values, where the 'R' format keeps enough digits to rebuild the same Single.
      if (Single.IsNaN((Single) obj))
      {
        builder.Append("Number.NaN");
      }
      else if ((Single) obj == Single.NegativeInfinity)
      {
        builder.Append("Number.NEGATIVE_INFINITY");
      }
      else if ((Single) obj == Single.PositiveInfinity)
      {
        builder.Append("Number.POSITIVE_INFINITY");
      }
      else
      {
        builder.Append(sValue);
      }
    }

    private static void RenderDouble(Object obj, StringBuilder builder)
    {
      // see RenderFloat
      var sValue = ((Double) obj).ToString("R", CultureInfo.InvariantCulture);

      if (Double.IsNaN((Double) obj))
      {
        builder.Append("Number.NaN");
      }
      else if ((Double) obj == Double.NegativeInfinity)
      {
        builder.Append("Number.NEGATIVE_INFINITY");
      }
      else if ((Double) obj == Double.PositiveInfinity)
      {
        builder.Append("Number.POSITIVE_INFINITY");
      }
      else
      {
        builder.Append(sValue);
      }
    }

    private static void RenderDecimal(Object obj, StringBuilder builder)
    {
      var dValue = (Decimal) obj;
      // Precision is checked by sending the value through Double and back. If the result differs,
      // or the return trip overflows, the value cannot be written exactly and an exception is
      // thrown. For example, 0.5m survives, but 0.12345678901234567890m comes back shorter and
      // throws.
      var dblValue = Convert.ToDouble(dValue);

      if (ConfigurationProxy.Instance.CsoGatewayConfig.ToClientSideConfig.ExceptionOnPrecisionLossDecimal)
      {
        try
        {
          var decimalValue = Convert.ToDecimal(dblValue);

          if (decimalValue != dValue)
          {
            throw new CsoGatewayException(ExceptionMessage.OG_002, dValue.ToString("N", CultureInfo.InvariantCulture));
          }
        }
        catch (OverflowException)
        {
          throw new CsoGatewayException(ExceptionMessage.OG_002, dValue.ToString("N", CultureInfo.InvariantCulture));
        }
      }

      // With the switch off, the nearest Double is written whatever the loss.
      builder.Append(Convert.ToDouble(dValue).ToString("R", CultureInfo.InvariantCulture));
    }

    private static void RenderDate(DateTime date, StringBuilder builder)
    {
      // ToUniversalTime treats Local and Unspecified values as local time and leaves Utc values
      // unchanged. Milliseconds since the epoch are floored, so 1.5 seconds after it gives new
      // Date(1500), and half a millisecond before it gives new Date(-1).
      var timeSpan = date.ToUniversalTime() - JAN_1_1970_UTC;
      builder.Append("new Date(");
      builder.Append(Math.Floor(timeSpan.TotalMilliseconds).ToString("R", CultureInfo.InvariantCulture));
      builder.Append(")");
    }

    /// <summary>
    /// Writes one dimension per call as a bracketed, comma-separated list, recursing until the last
    /// dimension, whose elements go through RenderObject. A 2x3 int array becomes
    /// [[1,2,3],[4,5,6]], and an empty dimension gives []. indexes holds the positions fixed by
    /// outer levels; it is copied so a level's writes never reach its caller's array.
    /// </summary>
    private static void RenderArray(Array array, StringBuilder builder, Int32 iterationRank, Int32[] indexes)
    {
      builder.Append("[");

      var myIndexes = new Int32[indexes.Length];
      Array.Copy(indexes, myIndexes, indexes.Length);

      for (var ctr = 0; ctr <= array.GetUpperBound(iterationRank); ctr++)
      {
        myIndexes[iterationRank] = ctr;
        if (iterationRank == array.Rank - 1)
        {
          RenderObject(array.GetValue(myIndexes), builder);
        }
        else
        {
          RenderArray(array, builder, iterationRank + 1, myIndexes);
        }

        if (ctr < array.GetUpperBound(iterationRank))
        {
          builder.Append(',');
        }
      }

      builder.Append("]");
    }

    private static void RenderGuid(Guid guid, StringBuilder builder)
    {
      RenderString(guid.ToString("D", CultureInfo.InvariantCulture), builder);
    }

    private static void RenderEquivalentCsoGeneratedType(object obj, StringBuilder builder)
    {
      var csogeneratedType = (CsoGeneratedType) Loader.getCsoTypeForType(obj.GetType());
      DependencyGraph.ForCurrentHttpRequest.fillDependencyGraphForCsoType(csogeneratedType);

      // A defined enum value is written as FullTypeName.Member. A value matching no single member,
      // such as a combination of flags, falls back to its number.
      if (obj is Enum)
      {
        if (Enum.IsDefined(obj.GetType(), obj))
        {
          builder.Append(csogeneratedType.FullTypeName);
          builder.Append(".");
          builder.Append(Enum.GetName(obj.GetType(), obj));
        }
        else
        {
          builder.Append(((Enum) obj).ToString("D"));
        }
      }
      else
      {
        builder.Append("new ");
        builder.Append(csogeneratedType.FullTypeName);
        builder.Append("(");

        // Arguments follow the order of DefinedProperties, are read through public getters, and
        // are rendered recursively, giving new FullTypeName(v1,v2,...).
        var properties = csogeneratedType.DefinedProperties;
        var valueArray = new object[properties.Count];
        for (var ctr = 0; ctr < properties.Count; ctr++)
        {
          valueArray[ctr] = properties[ctr].GetGetMethod(false).Invoke(obj, null);
        }

        RenderObjectArray(valueArray, builder, ",");

        builder.Append(")");
      }
    }

    private static void RenderEquivalentCsoNativeType(object obj, StringBuilder builder)
    {
      var csoNativeType = (CsoNativeType) Loader.getCsoTypeForType(obj.GetType());
      DependencyGraph.ForCurrentHttpRequest.fillDependencyGraphForCsoType(csoNativeType);

      // A new converter is built through its parameterless constructor on every call, and it
      // writes the instantiation text itself.
      var converterType = Loader.getConverterTypeForType(obj.GetType());
      var converter = (IToClientSideConverter) converterType.GetConstructor(new Type[] { }).Invoke(new object[] {});
      converter.RenderObjectInstantiation(obj, builder);
    }

    private static void RenderObjectArray(object[] objectArray, StringBuilder builder, String separator)
    {
      for (var ctr = 0; ctr < objectArray.Length; ctr++)
      {
        RenderObject(objectArray[ctr], builder);
        if (ctr < objectArray.Length - 1)
        {
          builder.Append(separator);
        }
      }
    }

    private static void RenderObject(object obj, StringBuilder builder)
    {
      // Every test runs before any branch, including the Loader lookups for each non-null value.
      // Boxed enums fail the primitive tests, since 'is Int32' is false for an enum, so they reach
      // the generated or native branches.
      Boolean isNullValue = false;
      Boolean isCharOrStringValue = false;
      Boolean isBooleanValue = false;
      Boolean isIntValue = false;
      Boolean isLongValue = false;
      Boolean isFloatValue = false;
      Boolean isDoubleValue = false;
      Boolean isDecimalValue = false;
      Boolean isDateTimeValue = false;
      Boolean isArrayValue = false;
      Boolean isGuidValue = false;
      Boolean isACsoGeneratedType = false;
      Boolean isACsoNativeType = false;
      Boolean isCsoReady = false;

      isNullValue = (obj == null);
      if (!isNullValue)
      {
        isCharOrStringValue = (obj is String) || (obj is Char);
        isBooleanValue = (obj is Boolean);
        isIntValue = (obj is SByte) || (obj is Byte) || (obj is Int16) || (obj is UInt16) || (obj is Int32) || (obj is UInt32);
        isLongValue = (obj is Int64) || (obj is UInt64);
        isFloatValue = (obj is Single);
        isDoubleValue = (obj is Double);
        isDecimalValue = (obj is Decimal);
        isDateTimeValue = (obj is DateTime);
        isArrayValue = (obj is Array);
        isGuidValue = (obj is Guid);
        isACsoGeneratedType = (Loader.csoGeneratedTypeExistFor(obj.GetType()));
        isACsoNativeType = (Loader.csoNativeTypeExistFor(obj.GetType()));
        isCsoReady = (Loader.isCsoReady(obj.GetType()));
      }

      if (isNullValue)
      {
        builder.Append("null");
      }
      else if (isCharOrStringValue)
      {
        RenderString(obj.ToString(), builder);
      }
      else if (isBooleanValue)
      {
        RenderBoolean((Boolean) obj, builder);
      }
      else if (isIntValue)
      {
        RenderInteger(obj, builder);
      }
      else if (isLongValue)
      {
        RenderLongInteger(obj, builder);
      }
      else if (isFloatValue)
      {
        RenderFloat(obj, builder);
      }
      else if (isDoubleValue)
      {
        RenderDouble(obj, builder);
      }
      else if (isDecimalValue)
      {
        RenderDecimal(obj, builder);
      }
      else if (isDateTimeValue)
      {
        RenderDate((DateTime) obj, builder);
      }
      else if (isArrayValue)
      {
        var array = ((Array) obj);
        var indexes = new Int32[array.Rank];
        RenderArray(array, builder, 0, indexes);
      }
      else if (isGuidValue)
      {
        RenderGuid((Guid) obj, builder);
      }
      else if (isACsoGeneratedType)
      {
        RenderEquivalentCsoGeneratedType(obj, builder);
      }
      else if (isACsoNativeType)
      {
        RenderEquivalentCsoNativeType(obj, builder);
      }
      else if (isCsoReady)
      {
        Loader.createCsoGeneratedType(obj.GetType());
        RenderObject(obj, builder); // render it this time around!
      }
      else
      {
        // A value of any other type stops the whole rendering with an exception naming the value
        // and its type.
        throw new CsoGatewayException(ExceptionMessage.OG_003, obj.ToString(), obj.GetType().FullName);
      }
    }
  }
}
