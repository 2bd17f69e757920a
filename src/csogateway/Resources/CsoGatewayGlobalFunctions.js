// ****************************************
// CSO Gateway global functions: what the native type scripts
// CsoGateway.System.js and CsoGateway.Collections.js share.
// ****************************************

Type.registerNamespace('CsoGateway.System');
Type.registerNamespace('CsoGateway.Collections');
