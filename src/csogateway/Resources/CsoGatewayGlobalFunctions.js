// ****************************************
// CSO Gateway global functions: what the native type scripts
// CsoGateway.System.js and CsoGateway.Collections.js share.
// ****************************************

Type.registerNamespace('CsoGateway.System');
Type.registerNamespace('CsoGateway.Collections');

CsoGateway.argumentsToArray = function CsoGateway$argumentsToArray(args)
{
  return Array.prototype.slice.call(args);
}
