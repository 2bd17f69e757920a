// Extension of the generated type UserDefinedTypes.Employee (ExtensionUrls in web.config)
UserDefinedTypes.Employee.prototype.get_title = function UserDefinedTypes$Employee$get_title()
{
  return this.get_Name() + ' (' + UserDefinedTypes.Role.toString(this.get_Role()) + ')';
}
