/*
 * Fixed catalog of internal error messages, each pairing an id with a composite format string.
 * CsoGatewayError prefixes the bracketed id and fills the placeholders from its string arguments.
 * The private constructor means the static fields declared here are the only instances.
 */
using System;

namespace ca.veltania.csogateway
{
    class ErrorMessage
    {
        internal static readonly ErrorMessage I_000 = new ErrorMessage("ERR-I-000", "ScriptDependency created before the corresponding 2 ScriptDescriptors object");

        /// <summary>
        /// Placeholder counts differ: I_000 and NTL_000 take no arguments, L_002 to L_005 take one,
        /// and L_000 and L_001 need two, with L_000 using its first argument twice. If a caller
        /// passes fewer arguments than the highest index plus one, String.Format throws
        /// FormatException.
        /// </summary>
        internal static readonly ErrorMessage L_000 = new ErrorMessage("ERR-L-000", "Error in creating CsoNativeType object for type {0}. The CsoNativeType object {0}.{1} should have been created already since it is a dependency.");
        internal static readonly ErrorMessage L_001 = new ErrorMessage("ERR-L-001", "Type: {0}. This type is already loaded. The corresponding Cso Generated type is {1}");
        internal static readonly ErrorMessage L_002 = new ErrorMessage("ERR-L-002", "Type: {0}. The class is not decorated with the CsoGeneratedTypeAttribute.");
        internal static readonly ErrorMessage L_003 = new ErrorMessage("ERR-L-003", "Type: {0}. The struct is not decorated with the CsoGeneratedTypeAttribute.");
        internal static readonly ErrorMessage L_004 = new ErrorMessage("ERR-L-004", "Type: {0}. Cannot create CsoGeneratedType for this type.");
        internal static readonly ErrorMessage L_005 = new ErrorMessage("ERR-L-005", "Manifest of CsoGateway assembly does not contain a resource with a name ending with {0}");

        internal static readonly ErrorMessage TM_000 = new ErrorMessage("ERR-TM-000", "Type: {0}. Only CsoTypes corresponding to classes and structs have base types.");

        internal static readonly ErrorMessage NTL_000 = new ErrorMessage("ERR-NTL-000", "The XML file containing the definition of the Native Type Library could not be deserialized.");

        internal string id, message;

        private ErrorMessage(string i, string m)
        {
            id = i;
            message = m;
        }
    }
}
