/*
 * Answers the object manager's requests for symbol lists by handing back the SimpleObjectList that
 * arrives as navigation info in the search criteria. The library's GUID comes from the
 * AddInLibraryManager type, and SimpleObjectList reports the same value from GetLibGuid, which
 * ties the lists to this library. Persistence, browse containers and nav info creation all return
 * E_NOTIMPL.
 */
using System;
using Microsoft.Modeling.Languages.VsAuthoringPackage;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.Modeling.Languages.Tools
{
    /// <summary>
    /// The library that the object manager asks for symbol lists: a search whose criteria carry
    /// a SimpleObjectList is answered with that list.
    /// </summary>
    public class AddInLibrary : IVsSimpleLibrary2
    {
        /// <summary>
        /// Read once from the manager's type, so every AddInLibrary built from the same manager
        /// type reports the same GUID.
        /// </summary>
        readonly Guid guid;

        public AddInLibrary(AddInLibraryManager manager)
        {
            this.guid = manager.GetType().GUID;
        }

        public Guid Guid
        {
            get { return this.guid; }
        }

        /// <summary>
        /// ListType and flags are ignored. The answer is the first criterion's nav info when it is
        /// a SimpleObjectList. A null or empty criteria array, or nav info of another type, leaves
        /// the list null and returns E_FAIL.
        /// </summary>
        public int GetList2(uint ListType, uint flags, VSOBSEARCHCRITERIA2[] pobSrch, out IVsSimpleObjectList2 ppIVsSimpleObjectList2)
        {
            ppIVsSimpleObjectList2 = null;
            if (pobSrch != null && pobSrch.Length > 0)
                ppIVsSimpleObjectList2 = pobSrch[0].pIVsNavInfo as SimpleObjectList;
            return ppIVsSimpleObjectList2 == null ? VSConstants.E_FAIL : VSConstants.S_OK;
        }

        public int GetGuid(out Guid pguidLib)
        {
            pguidLib = this.guid;
            return VSConstants.S_OK;
        }

        public int GetLibFlags2(out uint pgrfFlags)
        {
            // Claims support for list references and nothing else.
            pgrfFlags = (uint)_LIB_FLAGS2.LF_SUPPORTSLISTREFERENCES;
            return VSConstants.S_OK;
        }

        public int GetSupportedCategoryFields2(int Category, out uint pgrfCatField)
        {
            // Only the list-type category is answered, with members, which matches the LLT_MEMBERS
            // that SimpleObjectList.GetSymbolType reports. Every other category gets no fields.
            pgrfCatField = Category == (int)LIB_CATEGORY.LC_LISTTYPE ? (uint)_LIB_LISTTYPE.LLT_MEMBERS : 0;
            return VSConstants.S_OK;
        }

        public int UpdateCounter(out uint pCurUpdate)
        {
            // The counter stays at 0, so no update is ever signalled.
            pCurUpdate = 0;
            return VSConstants.S_OK;
        }

        public int GetSeparatorStringWithOwnership(out string pbstrSeparator)
        {
            // Symbol names are joined with a dot.
            pbstrSeparator = ".";
            return VSConstants.S_OK;
        }

        public int LoadState(IStream pIStream, LIB_PERSISTTYPE lptType)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int SaveState(IStream pIStream, LIB_PERSISTTYPE lptType)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int GetBrowseContainersForHierarchy(IVsHierarchy pHierarchy, uint celt, VSBROWSECONTAINER[] rgBrowseContainers, uint[] pcActual)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int AddBrowseContainer(VSCOMPONENTSELECTORDATA[] pcdComponent, ref uint pgrfOptions, out string pbstrComponentAdded)
        {
            pbstrComponentAdded = null;
            return VSConstants.E_NOTIMPL;
        }

        public int RemoveBrowseContainer(uint dwReserved, string pszLibName)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int CreateNavInfo(SYMBOL_DESCRIPTION_NODE[] rgSymbolNodes, uint ulcNodes, out IVsNavInfo ppNavInfo)
        {
            ppNavInfo = null;
            return VSConstants.E_NOTIMPL;
        }
    }
}
