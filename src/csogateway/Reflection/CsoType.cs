/*
 * Base for server types modelled for the client. It holds the namespace and type name that form
 * FullTypeName, plus a weak and a strong dependency list. addWeakDependency and
 * addStrongDependency insert each type at most once, matching by FullTypeName string rather than
 * by reference, so two objects with the same namespace and name count as one dependency.
 * markAsComplete sets a one-way flag read through IsCreationCompleted, and nothing here resets it.
 */
using System;
using System.Collections.Generic;

namespace ca.veltania.csogateway.Reflection
{
    /// <summary>
    /// Abstract class that models a server-side type being made cso-ready/cso-compatible.
    /// </summary>
    abstract class CsoType
    {
        private bool isCreationComplete;
        private string namespaceName;
        private string typeName;

        #region Properties

        internal bool IsCreationCompleted
        {
            get { return this.isCreationComplete; }
        }

        internal string NamespaceName
        {
            get { return namespaceName; }
            set { namespaceName = value; }
        }

        internal string TypeName
        {
            get { return typeName; }
            set { typeName = value; }
        }

        internal string FullTypeName
        {
            // String.Format writes a null part as empty, so a null namespace gives a leading dot,
            // as in ".Point".
            get { return String.Format("{0}.{1}", this.namespaceName, this.typeName); }
        }

        internal List<CsoType> WeakDependencies
        {
            // The live list is returned, so additions made through it skip the duplicate check in
            // addWeakDependency.
            get { return _weakDependencies; }
        }

        internal List<CsoType> StrongDependencies
        {
            get { return _strongDependencies; }
        }

        #endregion

        internal void addWeakDependency(CsoType dependencyType)
        {
            bool found = false;
            // A linear scan that stops at the first FullTypeName match. Adding a second object
            // named A.B to a list holding A.B leaves one entry, the first object kept.
            for (int i = 0; i < this._weakDependencies.Count && found == false; i++)
            {
                if (this._weakDependencies[i].FullTypeName == dependencyType.FullTypeName)
                    found = true;
            }
            if (!found)
            {
                this._weakDependencies.Add(dependencyType);
            }
        }

        internal void addStrongDependency(CsoType dependencyType)
        {
            bool found = false;
            for (int i = 0; i < this._strongDependencies.Count && found == false; i++)
            {
                if (this._strongDependencies[i].FullTypeName == dependencyType.FullTypeName)
                    found = true;
            }
            if (!found)
            {
                this._strongDependencies.Add(dependencyType);
            }
        }

        internal void markAsComplete()
        {
            this.isCreationComplete = true;
        }

        /// <summary>
        /// Initialized when the object is created, so the add methods and getters never see null.
        /// </summary>
        private List<CsoType> _weakDependencies = new List<CsoType>();
        private List<CsoType> _strongDependencies = new List<CsoType>();
    }
}
