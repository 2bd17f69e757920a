// ****************************************
// CSO Gateway native types: CsoGateway.System
// ****************************************

// class CsoGateway.System.CsoGenerated: the base class of every generated class and struct
CsoGateway.System.CsoGenerated = function CsoGateway$System$CsoGenerated()
{
}

CsoGateway.System.CsoGenerated.prototype.dispose = function CsoGateway$System$CsoGenerated$dispose()
{
}

CsoGateway.System.CsoGenerated.registerClass('CsoGateway.System.CsoGenerated', null, Sys.IDisposable);

// class CsoGateway.System.TimeSpan
CsoGateway.System.TimeSpan = function CsoGateway$System$TimeSpan(days, hours, minutes, seconds, milliseconds)
{
  this._totalMilliseconds = (((days * 24 + hours) * 60 + minutes) * 60 + seconds) * 1000 + milliseconds;
}

CsoGateway.System.TimeSpan.prototype.get_totalMilliseconds = function CsoGateway$System$TimeSpan$get_totalMilliseconds()
{
  return this._totalMilliseconds;
}

CsoGateway.System.TimeSpan.registerClass('CsoGateway.System.TimeSpan');
