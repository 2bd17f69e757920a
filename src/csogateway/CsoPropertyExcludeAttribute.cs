using System;
 
namespace ca.veltania.csogateway
{
    /* usage is inherited and can be used only once per property */
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class CsoPropertyExcludeAttribute : Attribute
    {
        /// <summary>
        /// A pure marker with no data. Only its presence on a property matters.
        /// </summary>
        public CsoPropertyExcludeAttribute() { }
    }
}
