// ****************************************
// CSO Gateway native types: CsoGateway.Collections
// ****************************************

// interface CsoGateway.Collections.ICsoHashProvider
CsoGateway.Collections.ICsoHashProvider = function CsoGateway$Collections$ICsoHashProvider()
{
}

CsoGateway.Collections.ICsoHashProvider.prototype.getCsoHashSource = function CsoGateway$Collections$ICsoHashProvider$getCsoHashSource()
{
  throw Error.notImplemented();
}

CsoGateway.Collections.ICsoHashProvider.registerInterface('CsoGateway.Collections.ICsoHashProvider');

// class CsoGateway.Collections.Hashing: the key that the dictionaries look a value up by
CsoGateway.Collections.Hashing = function CsoGateway$Collections$Hashing()
{
}

CsoGateway.Collections.Hashing._lastObjectId = 0;

CsoGateway.Collections.Hashing.getHashKey = function CsoGateway$Collections$Hashing$getHashKey(value)
{
  switch (typeof value)
  {
    case 'string': return 's' + value;
    case 'number': return 'n' + value;
    case 'boolean': return 'b' + value;
  }
  if (value instanceof Date)
  {
    return 'd' + value.getTime();
  }
  if (CsoGateway.Collections.ICsoHashProvider.isImplementedBy(value))
  {
    var source = value.getCsoHashSource();
    var keys = [];
    for (var i = 0; i < source.length; i++)
    {
      keys[i] = CsoGateway.Collections.Hashing.getHashKey(source[i]);
    }
    return 'h' + Object.getTypeName(value) + JSON.stringify(keys);
  }
  if (!value.__csoHashId)
  {
    value.__csoHashId = ++CsoGateway.Collections.Hashing._lastObjectId;
  }
  return 'o' + value.__csoHashId;
}

CsoGateway.Collections.Hashing.registerClass('CsoGateway.Collections.Hashing');

// class CsoGateway.Collections.List(item, item, ...)
CsoGateway.Collections.List = function CsoGateway$Collections$List()
{
  this._items = Array.prototype.slice.call(arguments);
}

CsoGateway.Collections.List.prototype.get_count = function CsoGateway$Collections$List$get_count()
{
  return this._items.length;
}

CsoGateway.Collections.List.prototype.get_item = function CsoGateway$Collections$List$get_item(index)
{
  return this._items[index];
}

CsoGateway.Collections.List.registerClass('CsoGateway.Collections.List');

// class CsoGateway.Collections.Dictionary(key, value, key, value, ...)
CsoGateway.Collections.Dictionary = function CsoGateway$Collections$Dictionary()
{
  this._keys = [];
  this._values = {};
  for (var i = 0; i < arguments.length; i += 2)
  {
    this._keys.push(arguments[i]);
    this._values[CsoGateway.Collections.Hashing.getHashKey(arguments[i])] = arguments[i + 1];
  }
}

CsoGateway.Collections.Dictionary.prototype.get_count = function CsoGateway$Collections$Dictionary$get_count()
{
  return this._keys.length;
}

CsoGateway.Collections.Dictionary.prototype.get_keys = function CsoGateway$Collections$Dictionary$get_keys()
{
  return this._keys.slice(0);
}

CsoGateway.Collections.Dictionary.prototype.containsKey = function CsoGateway$Collections$Dictionary$containsKey(key)
{
  return Object.prototype.hasOwnProperty.call(this._values, CsoGateway.Collections.Hashing.getHashKey(key));
}

CsoGateway.Collections.Dictionary.prototype.get_item = function CsoGateway$Collections$Dictionary$get_item(key)
{
  return this._values[CsoGateway.Collections.Hashing.getHashKey(key)];
}

CsoGateway.Collections.Dictionary.registerClass('CsoGateway.Collections.Dictionary');

// class CsoGateway.Collections.SortedList(key, value, key, value, ...): the keys arrive sorted
CsoGateway.Collections.SortedList = function CsoGateway$Collections$SortedList()
{
  CsoGateway.Collections.SortedList.initializeBase(this, Array.prototype.slice.call(arguments));
}

CsoGateway.Collections.SortedList.registerClass('CsoGateway.Collections.SortedList', CsoGateway.Collections.Dictionary);

// class CsoGateway.Collections.Queue(first, ..., last)
CsoGateway.Collections.Queue = function CsoGateway$Collections$Queue()
{
  this._items = Array.prototype.slice.call(arguments);
}

CsoGateway.Collections.Queue.prototype.get_count = function CsoGateway$Collections$Queue$get_count()
{
  return this._items.length;
}

CsoGateway.Collections.Queue.prototype.peek = function CsoGateway$Collections$Queue$peek()
{
  return this._items[0];
}

CsoGateway.Collections.Queue.prototype.dequeue = function CsoGateway$Collections$Queue$dequeue()
{
  return this._items.shift();
}

CsoGateway.Collections.Queue.registerClass('CsoGateway.Collections.Queue');

// class CsoGateway.Collections.Stack(bottom, ..., top)
CsoGateway.Collections.Stack = function CsoGateway$Collections$Stack()
{
  this._items = Array.prototype.slice.call(arguments);
}

CsoGateway.Collections.Stack.prototype.get_count = function CsoGateway$Collections$Stack$get_count()
{
  return this._items.length;
}

CsoGateway.Collections.Stack.prototype.peek = function CsoGateway$Collections$Stack$peek()
{
  return this._items[this._items.length - 1];
}

CsoGateway.Collections.Stack.prototype.pop = function CsoGateway$Collections$Stack$pop()
{
  return this._items.pop();
}

CsoGateway.Collections.Stack.registerClass('CsoGateway.Collections.Stack');

// class CsoGateway.Collections.NameValueCollection(name, [values], name, [values], ...)
CsoGateway.Collections.NameValueCollection = function CsoGateway$Collections$NameValueCollection()
{
  CsoGateway.Collections.NameValueCollection.initializeBase(this, Array.prototype.slice.call(arguments));
}

CsoGateway.Collections.NameValueCollection.prototype.getValues = function CsoGateway$Collections$NameValueCollection$getValues(name)
{
  return this.get_item(name);
}

CsoGateway.Collections.NameValueCollection.registerClass('CsoGateway.Collections.NameValueCollection', CsoGateway.Collections.Dictionary);
