/*
 * Marker attribute that applies only to properties and carries no data.
 */
using System;

namespace ca.veltania.csogateway
{
    [AttributeUsage(AttributeTargets.Property)]
    public class CsoHashSourceAttribute : Attribute
    {
        public CsoHashSourceAttribute() { }
    }
}
