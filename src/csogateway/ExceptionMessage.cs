/*
 * Catalog of exception message templates, each an id plus a composite format string, grouped by
 * the prefix in the id. The private constructor limits instances to the static fields declared
 * here.
 */
using System;

namespace ca.veltania.csogateway
{
    class ExceptionMessage
    {
        /// <summary>
        /// I_000 and I_002 have no placeholders; I_001 takes the list of valid commands as {0}.
        /// </summary>
        internal static readonly ExceptionMessage I_000 = new ExceptionMessage("EXC-I-000", "Request made to this HTTP handler must have exactly one key/value pair in the query string.");
        internal static readonly ExceptionMessage I_001 = new ExceptionMessage("EXC-I-001", "No command or command unknown. Valid commands are {0}.");
        internal static readonly ExceptionMessage I_002 = new ExceptionMessage("EXC-I-002", "Circular reference detected among scripts to be imported.");

        internal static readonly ExceptionMessage L_000 = new ExceptionMessage("EXC-L-000", "Type: {0}. Cso-generated types can be created only for classes, structs and enums.");
        internal static readonly ExceptionMessage L_001 = new ExceptionMessage("EXC-L-001", "Generic types cannot be made cso-ready.");
        internal static readonly ExceptionMessage L_002 = new ExceptionMessage("EXC-L-002", "Nested types cannot be made cso-ready.");
        internal static readonly ExceptionMessage L_003 = new ExceptionMessage("EXC-L-003", "Type: {0}. CsoGeneratedTypes can not be created for generic classes or structs.");

        /// <summary>
        /// JavaScript numbers are IEEE 754 doubles, which hold integers exactly only up to 2^53
        /// (9007199254740992). For example, Int64 9007199254740993 has no exact Number value.
        /// OG_000 to OG_002 each take the offending value as {0}.
        /// </summary>
        internal static readonly ExceptionMessage OG_000 = new ExceptionMessage("EXC-OG-000", "The System.Int64 value {0} cannot be precisely representation by a javascript Number value.");
        internal static readonly ExceptionMessage OG_001 = new ExceptionMessage("EXC-OG-001", "The System.UInt64 value {0} cannot be precisely representation by a javascript Number value.");
        internal static readonly ExceptionMessage OG_002 = new ExceptionMessage("EXC-OG-002", "The System.Decimal value {0} cannot be precisely representation by a javascript Number value.");
        /// <summary>
        /// OG_003 takes the object as {0} and its type as {1}; TM_002 needs three arguments: class,
        /// property and return type.
        /// </summary>
        internal static readonly ExceptionMessage OG_003 = new ExceptionMessage("EXC-OG-003", "Attempt to pass object ({0}) in the CsoGateway failed. The type of this object ({1}) is not cso-compatible.");

        internal static readonly ExceptionMessage TM_002 = new ExceptionMessage("EXC-TM-002", "Class: {0}, Property: {1}, Return type: {2}. The return type is not cso-compatible.");

        internal string id, message;
        
        private ExceptionMessage(string i, string m)
        {
            id = i;
            message = m;
        }
    }
}
