/*
 * Declares sample types, four of them tagged with CsoGeneratedType, where Employee extends Person,
 * implements IPayable and uses the Role enum.
 */
using System;
using System.Collections.Generic;
using ca.veltania.csogateway;

[CsoGeneratedType]
public interface IPayable
{
}

public enum Role
{
  /// <summary>
  /// Values start at 1, so a new Employee's Role defaults to 0, which matches no named member.
  /// </summary>
  Developer = 1,
  Manager = 2
}

[CsoGeneratedType]
public class Person
{
  public String Name { get; set; }
}

[CsoGeneratedType]
public class Employee : Person, IPayable
{
  public const Int32 MaxHoursPerWeek = 40;

  [CsoHashSource]
  public Int32 Id { get; set; }

  [CsoPropertyExclude]
  public String Password { get; set; }

  public Role Role { get; set; }
  public List<String> Skills { get; set; }
  public TimeSpan Shift { get; set; }
  public DateTime Hired { get; set; }
  public Decimal Salary { get; set; }
  public Guid Badge { get; set; }
}

/// <summary>
/// As a struct, a default Office has a null City and Floor 0.
/// </summary>
[CsoGeneratedType]
public struct Office
{
  public String City { get; set; }
  public Int32 Floor { get; set; }
}
