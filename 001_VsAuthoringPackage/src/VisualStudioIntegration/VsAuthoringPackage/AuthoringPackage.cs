/*
 * Registers the language service for .m, .zed, .sam and .ast files, and creates it together with
 * the symbol library manager when Visual Studio initializes the package. Solution events keep one
 * Project per IVsHierarchy. A Project is made when a project opens, or when FindProject first
 * meets a document of an unseen project. It is closed and dropped before its project closes.
 * Editor buffers reach their Project through the running document table via FindProject, and the
 * language service's idle calls reach every Project through OnIdle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Modeling.Authoring;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.Modeling.Languages.Tools
{
    /// <summary>
    /// The package that Visual Studio loads: it serves the language service for the Microsoft.Modeling
    /// languages and keeps a Project for each project of the solution.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [Guid("5D2E1C47-2D6B-4B8E-9A54-3F0C7B1E8A21")]
    [ProvideService(typeof(ExtendedLanguageService))]
    [ProvideLanguageService(typeof(ExtendedLanguageService), ExtendedLanguageService.LanguageName, 0)]
    [ProvideLanguageExtension(typeof(ExtendedLanguageService), ".m")]
    [ProvideLanguageExtension(typeof(ExtendedLanguageService), ".zed")]
    [ProvideLanguageExtension(typeof(ExtendedLanguageService), ".sam")]
    [ProvideLanguageExtension(typeof(ExtendedLanguageService), ".ast")]
    public sealed class AuthoringPackage : Package, IVsSolutionEvents
    {
        /// <summary>
        /// Holds one Project per hierarchy. Entries are added by GetProject and removed only in
        /// OnBeforeCloseProject, which also closes the Project.
        /// </summary>
        readonly Dictionary<IVsHierarchy, Project> projects = new Dictionary<IVsHierarchy, Project>();
        ExtendedLanguageService languageService;
        AddInLibraryManager library;
        /// <summary>
        /// Set in Initialize. GetProject needs it for unique project names, so FindProject and the
        /// solution events rely on Initialize having run.
        /// </summary>
        IVsSolution solution;

        public AddInLibraryManager Library
        {
            get { return this.library; }
        }

        protected override void Initialize()
        {
            // The base Package is initialized before any service is added or requested.
            base.Initialize();

            // The service keeps the package for FindProject and OnIdle, and it is sited on the
            // package so that it resolves services through it.
            this.languageService = new ExtendedLanguageService(this);
            this.languageService.SetSite(this);
            ((IServiceContainer)this).AddService(typeof(ExtendedLanguageService), this.languageService, true);

            // The symbol library manager registers itself with this package, and the Library
            // property exposes it.
            this.library = new AddInLibraryManager();
            this.library.Register(this);

            uint cookie;
            this.solution = (IVsSolution)this.GetService(typeof(SVsSolution));
            // From here on the package receives IVsSolutionEvents. The advise cookie is kept only
            // in this local. A failing HRESULT throws out of Initialize.
            ErrorHandler.ThrowOnFailure(this.solution.AdviseSolutionEvents(this, out cookie));
        }

        public AuthoringServices CreateAuthoringServices(IVsHierarchy hierarchy, string projectName, CreateTextReader reader)
        {
            // Each call makes new AuthoringServices from the project name and the reader.
            return new AuthoringServices(projectName, reader);
        }

        /// <summary>
        /// The content type of a file: its extension without the dot, lower case.
        /// </summary>
        public string GetContentType(string filename)
        {
            // For example, "Grammar.ZED" gives "zed".
            return Path.GetExtension(filename).TrimStart('.').ToLowerInvariant();
        }

        /// <summary>
        /// Finds the Project of an opened document through the document's hierarchy.
        /// </summary>
        internal Project FindProject(string filename)
        {
            IVsRunningDocumentTable documents = (IVsRunningDocumentTable)this.GetService(typeof(SVsRunningDocumentTable));
            IVsHierarchy hierarchy;
            uint itemId;
            IntPtr docData;
            uint cookie;
            // RDT_NoLock looks the document up without adding a lock. A failing HRESULT throws
            // instead of returning.
            ErrorHandler.ThrowOnFailure(documents.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, filename, out hierarchy, out itemId, out docData, out cookie));
            // The document data comes back as a COM pointer with a reference added. Only the
            // hierarchy is needed, so that reference is released here.
            if (docData != IntPtr.Zero)
                Marshal.Release(docData);
            return this.GetProject(hierarchy);
        }

        /// <summary>
        /// The Project of a hierarchy, made when the project opened before the package loaded.
        /// </summary>
        Project GetProject(IVsHierarchy hierarchy)
        {
            Project project;
            if (!this.projects.TryGetValue(hierarchy, out project))
            {
                string uniqueName;
                // A failing unique-name lookup throws before anything is added, so the dictionary
                // never holds a half-made entry.
                ErrorHandler.ThrowOnFailure(this.solution.GetUniqueNameOfProject(hierarchy, out uniqueName));
                project = new Project(this, hierarchy, uniqueName);
                this.projects.Add(hierarchy, project);
            }
            return project;
        }

        /// <summary>
        /// Called from the language service's idle handler. It passes the idle time to every open
        /// Project in turn.
        /// </summary>
        internal void OnIdle()
        {
            foreach (Project project in this.projects.Values)
                project.OnIdle();
        }

        #region IVsSolutionEvents
        int IVsSolutionEvents.OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            // Makes the Project unless FindProject already made one, so it does not matter which
            // comes first.
            this.GetProject(pHierarchy);
            return VSConstants.S_OK;
        }

        int IVsSolutionEvents.OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
        {
            Project project;
            // A project that never got a Project is ignored.
            if (this.projects.TryGetValue(pHierarchy, out project))
            {
                // The Project is closed before it leaves the dictionary, after which OnIdle no
                // longer reaches it.
                project.Close();
                this.projects.Remove(pHierarchy);
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// This and the remaining solution events only acknowledge with S_OK and change nothing.
        /// </summary>
        int IVsSolutionEvents.OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        int IVsSolutionEvents.OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
        {
            return VSConstants.S_OK;
        }

        int IVsSolutionEvents.OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        int IVsSolutionEvents.OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
        {
            return VSConstants.S_OK;
        }

        int IVsSolutionEvents.OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
        {
            return VSConstants.S_OK;
        }

        int IVsSolutionEvents.OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        int IVsSolutionEvents.OnBeforeCloseSolution(object pUnkReserved)
        {
            return VSConstants.S_OK;
        }

        int IVsSolutionEvents.OnAfterCloseSolution(object pUnkReserved)
        {
            return VSConstants.S_OK;
        }
        #endregion
    }
}
