/*
 * Provides a tree of items over a fresh temporary folder, with folders and files created on disk
 * as they are added. It answers the walk properties FirstChild, NextSibling and IsNonMember, the
 * type GUID and the canonical name. Adding or deleting a file is reported to whichever sink is
 * advised at that moment. TestServiceProvider stands for the host's object manager and records the
 * one library registered with it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.Modeling.Languages.Tools.Tests
{
    /// <summary>
    /// The host's part for the tests: a project hierarchy over a temporary folder of files,
    /// which tells its sink when a file is added or deleted.
    /// </summary>
    class TestHierarchy : IVsHierarchy, IDisposable
    {
        /// <summary>
        /// One node of the tree. Children holds item ids in the order they were added, which is the
        /// order FirstChild and NextSibling walk.
        /// </summary>
        class Item
        {
            public string Path;
            public bool IsFolder;
            public bool IsNonMember;
            public Item Parent;
            public List<uint> Children = new List<uint>();
        }

        /// <summary>
        /// Maps item ids to nodes, with the root under VSITEMID_ROOT; other ids count up from
        /// nextId, starting at 1.
        /// </summary>
        readonly Dictionary<uint, Item> items = new Dictionary<uint, Item>();
        uint nextId = 1;

        public TestHierarchy()
        {
            // A GUID in "N" form makes the folder unique per instance, so tests never share files
            // on disk.
            this.Root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "vsauthoring-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.Root);
            // The root has no Parent, which is why asking for its NextSibling gives E_FAIL.
            this.items[VSConstants.VSITEMID_ROOT] = new Item { Path = this.Root, IsFolder = true };
        }

        public string Root { get; private set; }
        public IVsHierarchyEvents Sink { get; private set; }

        /// <summary>
        /// Creates the folder on disk but, unlike AddFile, tells no sink about it.
        /// </summary>
        public uint AddFolder(uint parent, string name, bool isNonMember)
        {
            uint id = this.Add(parent, name, true);
            this.items[id].IsNonMember = isNonMember;
            Directory.CreateDirectory(this.items[id].Path);
            return id;
        }

        /// <summary>
        /// The text is written before the sink is told, so a handler that reads the file sees its
        /// contents. Without an advised sink nothing is reported.
        /// </summary>
        public uint AddFile(uint parent, string name, string text)
        {
            uint id = this.Add(parent, name, false);
            File.WriteAllText(this.items[id].Path, text);
            if (this.Sink != null)
                this.Sink.OnItemAdded(parent, VSConstants.VSITEMID_NIL, id);
            return id;
        }

        /// <summary>
        /// Unlinks the item from its parent and the map, deletes the file, and only then sends
        /// OnItemDeleted. A handler therefore finds the file gone from disk and the id unknown
        /// here.
        /// </summary>
        public void DeleteFile(uint id)
        {
            Item item = this.items[id];
            item.Parent.Children.Remove(id);
            this.items.Remove(id);
            File.Delete(item.Path);
            if (this.Sink != null)
                this.Sink.OnItemDeleted(id);
        }

        /// <summary>
        /// Lower-cased, unlike GetCanonicalName, which gives the path as it was built.
        /// </summary>
        public string PathOf(uint id)
        {
            return this.items[id].Path.ToLower();
        }

        /// <summary>
        /// The path joins the parent's path and the name. An unknown parent id throws from the
        /// dictionary indexer.
        /// </summary>
        uint Add(uint parent, string name, bool isFolder)
        {
            Item item = new Item { Path = System.IO.Path.Combine(this.items[parent].Path, name), IsFolder = isFolder, Parent = this.items[parent] };
            uint id = this.nextId++;
            this.items[id] = item;
            item.Parent.Children.Add(id);
            return id;
        }

        /// <summary>
        /// Deletes the whole temporary tree, files and folders alike.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(this.Root, true);
        }

        /// <summary>
        /// Only the type GUID of a non-root item is answered, as physical folder or physical file.
        /// Every other request gets E_NOTIMPL with an empty GUID.
        /// </summary>
        public int GetGuidProperty(uint itemid, int propid, out Guid pguid)
        {
            pguid = Guid.Empty;
            if (propid != (int)__VSHPROPID.VSHPROPID_TypeGuid || itemid == VSConstants.VSITEMID_ROOT)
                return VSConstants.E_NOTIMPL;
            pguid = this.items[itemid].IsFolder ? VSConstants.GUID_ItemType_PhysicalFolder : VSConstants.GUID_ItemType_PhysicalFile;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Item ids come back as int, and VSITEMID_NIL is cast unchecked. With the test layout
        /// (shapes.m 1, model 2, inner 3, uses.m 4, last.m 5), the root's FirstChild is 1,
        /// NextSibling of 2 is 5, and NextSibling of 5 is NIL.
        /// </summary>
        public int GetProperty(uint itemid, int propid, out object pvar)
        {
            Item item = this.items[itemid];
            pvar = null;
            switch ((__VSHPROPID)propid)
            {
                case __VSHPROPID.VSHPROPID_FirstChild:
                    pvar = item.Children.Count > 0 ? (int)item.Children[0] : unchecked((int)VSConstants.VSITEMID_NIL);
                    return VSConstants.S_OK;
                case __VSHPROPID.VSHPROPID_NextSibling:
                    if (item.Parent == null)
                        return VSConstants.E_FAIL;
                    int next = item.Parent.Children.IndexOf(itemid) + 1;
                    pvar = next < item.Parent.Children.Count ? (int)item.Parent.Children[next] : unchecked((int)VSConstants.VSITEMID_NIL);
                    return VSConstants.S_OK;
                case __VSHPROPID.VSHPROPID_IsNonMemberItem:
                    pvar = item.IsNonMember;
                    return VSConstants.S_OK;
            }
            // Every other property gives E_NOTIMPL with a null value.
            return VSConstants.E_NOTIMPL;
        }

        public int GetCanonicalName(uint itemid, out string pbstrName)
        {
            pbstrName = this.items[itemid].Path;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Keeps one sink only: a second advise replaces the first, and the cookie is always 1.
        /// </summary>
        public int AdviseHierarchyEvents(IVsHierarchyEvents pEventSink, out uint pdwCookie)
        {
            this.Sink = pEventSink;
            pdwCookie = 1;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Ignores the cookie and drops whatever sink is held.
        /// </summary>
        public int UnadviseHierarchyEvents(uint dwCookie)
        {
            this.Sink = null;
            return VSConstants.S_OK;
        }

        public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp) { throw new NotImplementedException(); }
        public int GetSite(out Microsoft.VisualStudio.OLE.Interop.IServiceProvider ppSP) { throw new NotImplementedException(); }
        public int QueryClose(out int pfCanClose) { throw new NotImplementedException(); }
        public int Close() { throw new NotImplementedException(); }
        public int SetGuidProperty(uint itemid, int propid, ref Guid rguid) { throw new NotImplementedException(); }
        public int SetProperty(uint itemid, int propid, object var) { throw new NotImplementedException(); }
        public int GetNestedHierarchy(uint itemid, ref Guid iidHierarchyNested, out IntPtr ppHierarchyNested, out uint pitemidNested) { throw new NotImplementedException(); }
        public int ParseCanonicalName(string pszName, out uint pitemid) { throw new NotImplementedException(); }
        public int Unused0() { throw new NotImplementedException(); }
        public int Unused1() { throw new NotImplementedException(); }
        public int Unused2() { throw new NotImplementedException(); }
        public int Unused3() { throw new NotImplementedException(); }
        public int Unused4() { throw new NotImplementedException(); }
    }

    /// <summary>
    /// The host's services for the tests: an object manager that records the library registered with it.
    /// </summary>
    class TestServiceProvider : System.IServiceProvider, IVsObjectManager2
    {
        /// <summary>
        /// The library from the most recent RegisterSimpleLibrary call.
        /// </summary>
        public IVsSimpleLibrary2 Registered { get; private set; }

        public object GetService(Type serviceType)
        {
            // Only SVsObjectManager is served, by this object itself; any other service gives
            // null.
            return serviceType == typeof(SVsObjectManager) ? this : null;
        }

        public int RegisterSimpleLibrary(IVsSimpleLibrary2 pLib, out uint pdwCookie)
        {
            this.Registered = pLib;
            pdwCookie = 1;
            return VSConstants.S_OK;
        }

        public int RegisterLibrary(IVsLibrary2 pLib, out uint pdwCookie) { throw new NotImplementedException(); }
        public int UnregisterLibrary(uint dwCookie) { throw new NotImplementedException(); }
        public int EnumLibraries(out IVsEnumLibraries2 ppEnum) { throw new NotImplementedException(); }
        public int FindLibrary(ref Guid guidLibrary, out IVsLibrary2 ppLib) { throw new NotImplementedException(); }
        public int GetListAndIndex(IVsNavInfo pNavInfo, uint dwFlags, out IVsObjectList2 ppList, out uint pIndex) { throw new NotImplementedException(); }
        public int ParseDataObject(IDataObject pIDataObject, out IVsSelectedSymbols ppSymbols) { throw new NotImplementedException(); }
        public int CreateSimpleBrowseComponentSet(uint Type, Guid[] rguidPersistenceSlots, uint ulcPersistenceSlots, out IVsSimpleBrowseComponentSet ppSet) { throw new NotImplementedException(); }
        public int CreateProjectReferenceSet(object pProject, out IVsSimpleBrowseComponentSet ppSet) { throw new NotImplementedException(); }
        public int CreateCombinedBrowseComponentSet(out IVsCombinedBrowseComponentSet ppCombinedSet) { throw new NotImplementedException(); }
    }
}
