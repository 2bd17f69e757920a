/*
 * Builds a directed graph of script descriptors so that native script files, generated type names
 * and extension files can be ordered with each one ahead of everything it depends on. A graph is
 * obtained through ForCurrentHttpRequest, filled by recursively walking a CsoType's dependencies
 * with fillDependencyGraphForCsoType, optionally combined with another graph through Merge, and
 * then ordered with generateTopologicalOrder. Nodes are keyed by descriptor strings, and each
 * string maps to a single ScriptDescriptor object, so edges can be compared by reference. Ordering
 * deletes the edges it visits, so all filling and merging must happen before it.
 */
namespace ca.veltania.csogateway.Reflection {
    using System;
    using System.Web;

    using ca.veltania.csogateway.Reflection;
    using ca.veltania.csogateway;
    using System.Collections.Generic;

    [Serializable]
    internal class DependencyGraph {

        /// <summary>
        /// Kind of resource a descriptor string names; it is recorded when the node is added and
        /// never changed afterwards.
        /// </summary>
        internal enum DescriptorType: byte {
            CsoNativeScriptFile, CsoGeneratedTypeName, ExtensionFile
        }
        [Serializable]
        internal class ScriptDescriptor {
            /// <summary>
            /// Set once by addScriptDescriptor; if the same string is added again with another
            /// kind, the first kind is kept.
            /// </summary>
            internal DescriptorType descriptorType;
            /// <summary>
            /// Key of the node, as built by the DescriptorFor methods; lookups compare it by
            /// ordinal string equality.
            /// </summary>
            internal String descriptor;
        };
        /// <summary>
        /// Directed edge whose start is the dependant and whose end is the provider it needs.
        /// </summary>
        [Serializable]
        internal class ScriptDependency {
            internal ScriptDescriptor start;
            internal ScriptDescriptor end;
            /// <summary>
            /// The placeholder descriptors are always replaced by nodes that already exist in the
            /// graph when addScriptDependency fills the edge.
            /// </summary>
            internal ScriptDependency(){
                start = new ScriptDescriptor();
                end = new ScriptDescriptor();
            }
        };
        private List<ScriptDescriptor> descriptors;
        private List<ScriptDependency> dependencies;

        /// <summary>
        /// Returns one graph per HTTP request by caching it in HttpContext.Items, creating it on
        /// first access; both stores use the same key.
        /// </summary>
        internal static DependencyGraph ForCurrentHttpRequest {
            get {
                if (HttpContext.Current != null) {
                    if (HttpContext.Current.Items["ca.veltania.csogateway.Controls.Importer.ScriptImportGraph"] == null) {
                        HttpContext.Current.Items["ca.veltania.csogateway.Controls.Importer.ScriptImportGraph"] = new DependencyGraph();
                    }
                    return (DependencyGraph)HttpContext.Current.Items["ca.veltania.csogateway.Controls.Importer.ScriptImportGraph"];
                } else {
                    // With no HTTP context, the graph lives in AppDomain data instead, so every
                    // caller in the domain shares it for the domain's lifetime.
                    if (AppDomain.CurrentDomain.GetData("ca.veltania.csogateway.Controls.Importer.ScriptImportGraph") == null) {
                        AppDomain.CurrentDomain.SetData("ca.veltania.csogateway.Controls.Importer.ScriptImportGraph",new DependencyGraph());
                    }
                    return (DependencyGraph)AppDomain.CurrentDomain.GetData("ca.veltania.csogateway.Controls.Importer.ScriptImportGraph");
                }
            }
        }
        
        /// <summary>
        /// Native types are keyed by their script file name, so all types in one file share a node;
        /// any other CsoType is cast to CsoGeneratedType and formatted as
        /// "((FullTypeName)(AssemblyQualifiedName))", e.g. "((Ns.T)(Ns.T, Asm))".
        /// </summary>
        internal static String DescriptorForCsoType(CsoType aCsoType) {
            if (aCsoType is CsoNativeType) {
                return ((CsoNativeType)aCsoType).ScriptFileInfo.FileName;
            } else {
                return String.Format("(({0})({1}))",((CsoGeneratedType)aCsoType).FullTypeName,((CsoGeneratedType)aCsoType).ServerSideType.AssemblyQualifiedName);
            }
        }
        internal static String DescriptorForLibraryScriptFileInformation(LibraryScriptFileInformation fileInfo) {
            return fileInfo.FileName;
        }
        internal static String DescriptorForExtensionFile(Uri fileUrl) {
            return fileUrl.OriginalString;
        }
        /// <summary>
        /// Splitting on both parenthesis characters and dropping empty pieces turns "((Ns.T)(Ns.T,
        /// Asm))" into ["Ns.T", "Ns.T, Asm"]; index 0 is the type name.
        /// </summary>
        internal static String CsoGeneratedTypeNameInDescriptor(String descriptor) {
            return descriptor.Split("()".ToCharArray(),StringSplitOptions.RemoveEmptyEntries)[0];
        }
        /// <summary>
        /// Same split as above; index 1 is the assembly-qualified name, "Ns.T, Asm" in that
        /// example.
        /// </summary>
        internal static String AssemblyQualifiedNameInCsoGeneratedTypeDescriptor(String descriptor) {
            return descriptor.Split("()".ToCharArray(),StringSplitOptions.RemoveEmptyEntries)[1];
        }
        /// <summary>
        /// Private so instances are created only through ForCurrentHttpRequest; the sizes are
        /// initial capacities only.
        /// </summary>
        private DependencyGraph() {
            this.descriptors = new List<ScriptDescriptor>(32);
            this.dependencies = new List<ScriptDependency>(64);
        }
        internal Boolean Contains(CsoType aCsoType) {
            return this.containsCsoType(aCsoType);
        }
        internal Boolean Contains(LibraryScriptFileInformation aScriptFileInfo) {
            return this.containsScriptFileInformation(aScriptFileInfo);
        }
        internal Boolean Contains(Uri anExtensionFileUrl) {
            return this.containsExtensionFile(anExtensionFileUrl);
        }
        private Boolean containsCsoType(CsoType csoType) {
            return this.findScriptDescriptor(DependencyGraph.DescriptorForCsoType(csoType)) != null;
        }        
        private Boolean containsScriptFileInformation(LibraryScriptFileInformation fileInfo) {
            return this.findScriptDescriptor(DependencyGraph.DescriptorForLibraryScriptFileInformation(fileInfo)) != null;
        }
        private Boolean containsExtensionFile(Uri anExtensionFileUrl) {
            return this.findScriptDescriptor(DependencyGraph.DescriptorForExtensionFile(anExtensionFileUrl)) != null;
        }
        /// <summary>
        /// Linear scan returning the first node whose string matches, or null when there is none.
        /// </summary>
        private ScriptDescriptor findScriptDescriptor(String scriptDescriptorString) {
            ScriptDescriptor aDescriptor = null;
            for (int i = 0; i < this.descriptors.Count; i++) {
                if (this.descriptors[i].descriptor == scriptDescriptorString) {
                    aDescriptor = this.descriptors[i];
                    break;
                }
            }
            return aDescriptor;
        }
        private void addCsoGeneratedType(CsoGeneratedType aGenType) {
            this.addScriptDescriptor(DependencyGraph.DescriptorForCsoType(aGenType), DescriptorType.CsoGeneratedTypeName);
        }
        private void addCsoGeneratedTypeExtensionFile(Uri extensionFileUrl) {
            this.addScriptDescriptor(DependencyGraph.DescriptorForExtensionFile(extensionFileUrl), DescriptorType.ExtensionFile);
        }
        private void addCsoNativeTypeScriptFile(LibraryScriptFileInformation fileInfo) {
            this.addScriptDescriptor(DependencyGraph.DescriptorForLibraryScriptFileInformation(fileInfo),DescriptorType.CsoNativeScriptFile);
        }
        private void addCsoGeneratedTypeToCsoGeneratedTypeDependency(CsoGeneratedType dependentCsoGenType, CsoGeneratedType providerCsoGenType) {
            this.addScriptDependency(DescriptorForCsoType(dependentCsoGenType), DescriptorForCsoType(providerCsoGenType));
        }
        private void addCsoGeneratedTypeToScriptFileDependency(CsoGeneratedType aGenType, LibraryScriptFileInformation fileInfo) {
            this.addScriptDependency(DescriptorForCsoType(aGenType), DescriptorForLibraryScriptFileInformation(fileInfo));
        }
        private void addScriptFileToScriptFileDependency(LibraryScriptFileInformation dependentFileInfo, LibraryScriptFileInformation providerFileInfo) {
            this.addScriptDependency(DescriptorForLibraryScriptFileInformation(dependentFileInfo), DescriptorForLibraryScriptFileInformation(providerFileInfo));
        }
        private void addExtensionFileDependency(CsoGeneratedType aGenType) {
            this.addScriptDependency(DescriptorForExtensionFile(aGenType.ExtensionUrl), DescriptorForCsoType(aGenType));
        }
        /// <summary>
        /// Ignores strings already present, which keeps one ScriptDescriptor per string and makes
        /// the reference comparisons in the edge searches valid.
        /// </summary>
        private void addScriptDescriptor(String scriptDescriptorString, DescriptorType sType) {
            if (findScriptDescriptor(scriptDescriptorString) == null) {
                ScriptDescriptor aDescriptor = new ScriptDescriptor();
                aDescriptor.descriptor = scriptDescriptorString;
                aDescriptor.descriptorType = sType;
                this.descriptors.Add(aDescriptor);
            }
        }
        /// <summary>
        /// Adds an edge from dependant to provider unless an edge with the same pair of strings
        /// already exists.
        /// </summary>
        private void addScriptDependency(String dependant, String provider) {
            Boolean duplicate = false;
            for (int i = 0; i < this.dependencies.Count; i++) {
                if (this.dependencies[i].start.descriptor == dependant && this.dependencies[i].end.descriptor == provider) {
                    duplicate = true;
                    break;
                }
            }
            if (!duplicate) {
                ScriptDependency aDependency = new ScriptDependency();
                aDependency.start = this.findScriptDescriptor(dependant);
                aDependency.end = this.findScriptDescriptor(provider);
                // Both endpoints must have been added as descriptors beforehand, otherwise the
                // edge is rejected with an error.
                if (aDependency.start == null || aDependency.end == null) {
                    throw new CsoGatewayError(ErrorMessage.I_000);
                }
                this.dependencies.Add(aDependency);
            }
        }
        /// <summary>
        /// Returns a fresh list, which lets generateTopologicalOrder remove edges from
        /// this.dependencies while iterating over the result.
        /// </summary>
        private List<ScriptDependency> findScriptDependencyWithStart(ScriptDescriptor aStart) {
            List<ScriptDependency> dependenciesFound = new List<ScriptDependency>();
            for (int i = 0; i < this.dependencies.Count; i++) {
                if (this.dependencies[i].start == aStart) {
                    dependenciesFound.Add(this.dependencies[i]);
                }
            }
            return dependenciesFound;
        }
        private List<ScriptDependency> findScriptDependencyWithEnd(ScriptDescriptor aEnd) {
            List<ScriptDependency> dependenciesFound = new List<ScriptDependency>();
            for (int i = 0; i < this.dependencies.Count; i++) {
                if (this.dependencies[i].end == aEnd) {
                    dependenciesFound.Add(this.dependencies[i]);
                }
            }
            return dependenciesFound;
        }
        /// <summary>
        /// Kahn-style sort in which a node is emitted once no remaining edge points at it, so every
        /// dependant comes before its providers in the returned list. Each processed edge is
        /// removed, leaving the graph edgeless after a successful call; a second call would then
        /// return the descriptors in insertion order.
        /// </summary>
        internal List<ScriptDescriptor> generateTopologicalOrder() {
            List<ScriptDescriptor> L = new List<ScriptDescriptor>(this.descriptors.Count);
            List<ScriptDescriptor> S = new List<ScriptDescriptor>();
            // Seeds S with nodes that no other node depends on; e.g. with edges A→B and B→C, only
            // A starts in S, giving the order A, B, C.
            for (int i = 0; i < this.descriptors.Count; i++) {
                Boolean hasDependency = false;
                for (int j = 0; j < this.dependencies.Count; j++) {
                    if (this.dependencies[j].end == this.descriptors[i]) {
                        hasDependency = true;
                        break;
                    }
                }
                if (!hasDependency) {
                    S.Add(this.descriptors[i]);
                }
            }
            while (S.Count > 0) {
                ScriptDescriptor n = S[0];
                S.Remove(n);
                L.Add(n);
                // Removing the outgoing edges of n may free their providers.
                foreach(ScriptDependency edge in this.findScriptDependencyWithStart(n)) {
                    this.dependencies.Remove(edge);
                    Boolean hasDependant = false;
                    for (int i = 0; i < this.dependencies.Count; i++) {
                        if (this.dependencies[i].end == edge.end) {
                            hasDependant = true;
                            break;
                        }
                    }
                    // The provider is queued only after its last incoming edge is gone, so each
                    // node enters S at most once.
                    if (!hasDependant) {
                        S.Add(edge.end);
                    }
                }
            }
            // Edges left over mean a cycle: nodes on it never lose all incoming edges and are
            // never emitted.
            if (this.dependencies.Count > 0) {
                throw new CsoGatewayException(ExceptionMessage.I_002);
            }
            return L;
            
        }
        /// <summary>
        /// Dispatches on the runtime type; a CsoType that is neither generated nor native adds
        /// nothing.
        /// </summary>
        internal void fillDependencyGraphForCsoType(CsoType csoType) {
            if (csoType is CsoGeneratedType) {
                this.fillDependencyGraphForCsoGeneratedType(csoType as CsoGeneratedType);
            } else if (csoType is CsoNativeType) {
                this.fillDependencyGraphForCsoNativeType(csoType as CsoNativeType);
            }
        }
        /// <summary>
        /// The node is added before its dependencies are visited, so the containment check stops
        /// recursion on cyclic dependencies; such cycles surface later as leftover edges in
        /// generateTopologicalOrder.
        /// </summary>
        private void fillDependencyGraphForCsoGeneratedType(CsoGeneratedType csoGeneratedType) {
           if (!this.containsCsoType(csoGeneratedType)) {
                this.addCsoGeneratedType(csoGeneratedType);
                // An extension file becomes a node with an edge to its generated type, so the file
                // is ordered ahead of the type it extends.
                if (csoGeneratedType.ExtensionUrl != null) {
                    this.addCsoGeneratedTypeExtensionFile(csoGeneratedType.ExtensionUrl);
                    this.addExtensionFileDependency(csoGeneratedType);
                }
                // Strong dependencies are visited first so that both nodes exist when the edge is
                // added; any dependency that is not a generated type is cast to CsoNativeType and
                // recorded through its script file.
                for (int i = 0; i < csoGeneratedType.StrongDependencies.Count; i++) {
                    if (csoGeneratedType.StrongDependencies[i] is CsoGeneratedType) {
                        this.fillDependencyGraphForCsoGeneratedType(csoGeneratedType.StrongDependencies[i] as CsoGeneratedType);
                        this.addCsoGeneratedTypeToCsoGeneratedTypeDependency(csoGeneratedType, csoGeneratedType.StrongDependencies[i] as CsoGeneratedType);
                    } else {
                        this.fillDependencyGraphForCsoNativeType(csoGeneratedType.StrongDependencies[i] as CsoNativeType);                   
                        this.addCsoGeneratedTypeToScriptFileDependency(csoGeneratedType, (csoGeneratedType.StrongDependencies[i] as CsoNativeType).ScriptFileInfo);
                    }
                }
                // Weak dependencies only add nodes, with no edges, so they are included in the
                // result but do not constrain its order.
                for (int i = 0; i < csoGeneratedType.WeakDependencies.Count; i++) {
                    if (csoGeneratedType.WeakDependencies[i] is CsoGeneratedType) {
                        this.fillDependencyGraphForCsoGeneratedType(csoGeneratedType.WeakDependencies[i] as CsoGeneratedType);
                    } else {
                        this.fillDependencyGraphForCsoNativeType(csoGeneratedType.WeakDependencies[i] as CsoNativeType);
                    }
                }
            }
        }
        private void fillDependencyGraphForCsoNativeType(CsoNativeType csoNativeType) {
            this.fillDependencyGraphForScriptFile(csoNativeType.ScriptFileInfo);
        }
        /// <summary>
        /// Works per file rather than per type: edges link the whole file to the files its
        /// contained types depend on.
        /// </summary>
        private void fillDependencyGraphForScriptFile(LibraryScriptFileInformation fileInfo) {
            if (!this.containsScriptFileInformation(fileInfo)) {
                this.addCsoNativeTypeScriptFile(fileInfo);
                for (int i = 0; i < fileInfo.ContainedTypes.Count; i++) {
                    for (int j = 0; j < fileInfo.ContainedTypes[i].StrongDependencies.Count; j++) {
                        // Dependencies inside the same file are skipped; an edge from a file to
                        // itself would keep that node out of the sort and make it fail. Every
                        // dependency here is cast to CsoNativeType.
                        if (fileInfo != ((CsoNativeType)fileInfo.ContainedTypes[i].StrongDependencies[j]).ScriptFileInfo) {
                            this.fillDependencyGraphForCsoNativeType((CsoNativeType)fileInfo.ContainedTypes[i].StrongDependencies[j]);
                            this.addScriptFileToScriptFileDependency(fileInfo, ((CsoNativeType)fileInfo.ContainedTypes[i].StrongDependencies[j]).ScriptFileInfo);
                        }
                    }
                    for (int j = 0; j < fileInfo.ContainedTypes[i].WeakDependencies.Count; j++) {
                        if (fileInfo != ((CsoNativeType)fileInfo.ContainedTypes[i].WeakDependencies[j]).ScriptFileInfo) {
                            this.fillDependencyGraphForCsoNativeType((CsoNativeType)fileInfo.ContainedTypes[i].WeakDependencies[j]);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies descriptors before edges, because addScriptDependency needs both endpoints
        /// present; duplicates in either list are dropped by the add methods, and new nodes are
        /// appended after the existing ones.
        /// </summary>
        internal void Merge(DependencyGraph graph) {
            for(int i = 0; i < graph.descriptors.Count; i++) {
                this.addScriptDescriptor(graph.descriptors[i].descriptor, graph.descriptors[i].descriptorType);
            }
            for (int i = 0; i < graph.dependencies.Count; i++) {
                this.addScriptDependency(graph.dependencies[i].start.descriptor, graph.dependencies[i].end.descriptor);
            }
        }
    }
}
