/*
 * Shows a fixed list of SimpleObjectListItem places to the object manager as a flat list that does
 * not expand. Each entry shows its item's Text and jumps to it through GoToSource. The list is
 * also its own navigation info: GetNavInfo returns the list itself and GetLibGuid reports its
 * AddInLibrary's GUID. When the list is passed as the nav info of a search, AddInLibrary.GetList2
 * finds it and hands it back. Renaming and deleting are refused, and most of the remaining
 * operations return E_NOTIMPL.
 */
using System;
using System.Collections.Generic;
using Microsoft.Modeling.Languages.Tools;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.Modeling.Languages.VsAuthoringPackage
{
    /// <summary>
    /// A flat list of symbol places, shown by the symbol search of the library it belongs to.
    /// </summary>
    class SimpleObjectList : IVsSimpleObjectList2, IVsNavInfo
    {
        /// <summary>
        /// Supplies the GUID that GetLibGuid reports.
        /// </summary>
        readonly AddInLibrary library;
        /// <summary>
        /// Stored by reference. Indexes from the object manager go straight into it, so they must
        /// be below its count.
        /// </summary>
        readonly IList<SimpleObjectListItem> items;

        public SimpleObjectList(AddInLibrary library, IList<SimpleObjectListItem> items)
        {
            this.library = library;
            this.items = items;
        }

        #region IVsSimpleObjectList2
        public int GetItemCount(out uint pCount)
        {
            // The count bounds the indexes passed to the other members.
            pCount = (uint)this.items.Count;
            return VSConstants.S_OK;
        }

        public int GetTextWithOwnership(uint index, VSTREETEXTOPTIONS tto, out string pbstrText)
        {
            pbstrText = this.items[(int)index].Text;
            return VSConstants.S_OK;
        }

        public int GetTipTextWithOwnership(uint index, VSTREETOOLTIPTYPE eTipType, out string pbstrText)
        {
            // Tooltips show the same text as the entry, whatever the tip type.
            return this.GetTextWithOwnership(index, VSTREETEXTOPTIONS.TTO_DEFAULT, out pbstrText);
        }

        public int CanGoToSource(uint index, VSOBJGOTOSRCTYPE SrcType, out int pfOK)
        {
            // Every item, for every source type, reports that it can go to source.
            pfOK = 1;
            return VSConstants.S_OK;
        }

        public int GoToSource(uint index, VSOBJGOTOSRCTYPE SrcType)
        {
            // The item does the navigation, and the source type is ignored.
            this.items[(int)index].GoToSource();
            return VSConstants.S_OK;
        }

        public int GetFlags(out uint pFlags)
        {
            pFlags = 0;
            return VSConstants.S_OK;
        }

        public int GetCapabilities2(out uint pgrfCapabilities)
        {
            pgrfCapabilities = 0;
            return VSConstants.S_OK;
        }

        public int UpdateCounter(out uint pCurUpdate)
        {
            pCurUpdate = 0;
            return VSConstants.S_OK;
        }

        public int GetDisplayData(uint Index, VSTREEDISPLAYDATA[] pData)
        {
            // pData is not filled.
            return VSConstants.S_OK;
        }

        public int GetExpandable3(uint Index, uint ListTypeExcluded, out int pfExpandable)
        {
            // No entry expands, which keeps the list flat.
            pfExpandable = 0;
            return VSConstants.S_OK;
        }

        public int GetNavInfo(uint Index, out IVsNavInfo ppNavInfo)
        {
            // Every index gets the list itself, so the nav info of any entry leads back to the
            // whole list through AddInLibrary.GetList2.
            ppNavInfo = this;
            return VSConstants.S_OK;
        }

        public int GetCategoryField2(uint Index, int Category, out uint pfCatField)
        {
            pfCatField = 0;
            return VSConstants.E_NOTIMPL;
        }

        public int GetBrowseObject(uint Index, out object ppdispBrowseObj)
        {
            ppdispBrowseObj = null;
            return VSConstants.E_NOTIMPL;
        }

        public int GetUserContext(uint Index, out object ppunkUserCtx)
        {
            ppunkUserCtx = null;
            return VSConstants.E_NOTIMPL;
        }

        public int ShowHelp(uint Index)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int GetSourceContextWithOwnership(uint Index, out string pbstrFilename, out uint pulLineNum)
        {
            pbstrFilename = null;
            pulLineNum = 0;
            return VSConstants.E_NOTIMPL;
        }

        public int CountSourceItems(uint Index, out IVsHierarchy ppHier, out uint pItemid, out uint pcItems)
        {
            ppHier = null;
            pItemid = 0;
            pcItems = 0;
            return VSConstants.E_NOTIMPL;
        }

        public int GetMultipleSourceItems(uint Index, uint grfGSI, uint cItems, VSITEMSELECTION[] rgItemSel)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int GetContextMenu(uint Index, out Guid pclsidActive, out int pnMenuId, out IOleCommandTarget ppCmdTrgtActive)
        {
            pclsidActive = Guid.Empty;
            pnMenuId = 0;
            ppCmdTrgtActive = null;
            return VSConstants.E_NOTIMPL;
        }

        public int QueryDragDrop(uint Index, IDataObject pDataObject, uint grfKeyState, ref uint pdwEffect)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int DoDragDrop(uint Index, IDataObject pDataObject, uint grfKeyState, ref uint pdwEffect)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int CanRename(uint Index, string pszNewName, out int pfOK)
        {
            // Renaming is refused, and deleting is refused below. DoRename and DoDelete return
            // E_NOTIMPL.
            pfOK = 0;
            return VSConstants.S_OK;
        }

        public int DoRename(uint Index, string pszNewName, uint grfFlags)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int CanDelete(uint Index, out int pfOK)
        {
            pfOK = 0;
            return VSConstants.S_OK;
        }

        public int DoDelete(uint Index, uint grfFlags)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int FillDescription2(uint Index, uint grfOptions, IVsObjectBrowserDescription3 pobDesc)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int EnumClipboardFormats(uint Index, uint grfFlags, uint celt, VSOBJCLIPFORMAT[] rgcfFormats, uint[] pcActual)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int GetClipboardFormat(uint Index, uint grfFlags, FORMATETC[] pFormatetc, STGMEDIUM[] pMedium)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int GetExtendedClipboardVariant(uint Index, uint grfFlags, VSOBJCLIPFORMAT[] pcfFormat, out object pvarFormat)
        {
            pvarFormat = null;
            return VSConstants.E_NOTIMPL;
        }

        public int GetProperty(uint Index, int propid, out object pvar)
        {
            pvar = null;
            return VSConstants.E_NOTIMPL;
        }

        public int GetNavInfoNode(uint Index, out IVsNavInfoNode ppNavInfoNode)
        {
            ppNavInfoNode = null;
            return VSConstants.E_NOTIMPL;
        }

        public int LocateNavInfoNode(IVsNavInfoNode pNavInfoNode, out uint pulIndex)
        {
            pulIndex = 0;
            return VSConstants.E_NOTIMPL;
        }

        public int GetList2(uint Index, uint ListType, uint flags, VSOBSEARCHCRITERIA2[] pobSrch, out IVsSimpleObjectList2 ppIVsSimpleObjectList2)
        {
            ppIVsSimpleObjectList2 = null;
            return VSConstants.E_NOTIMPL;
        }

        public int OnClose(VSTREECLOSEACTIONS[] ptca)
        {
            // Closing releases nothing, and the items stay with the list.
            return VSConstants.S_OK;
        }
        #endregion

        #region IVsNavInfo
        public int GetLibGuid(out Guid pGuid)
        {
            // This is the same GUID that AddInLibrary returns from GetGuid.
            pGuid = this.library.Guid;
            return VSConstants.S_OK;
        }

        public int GetSymbolType(out uint pdwType)
        {
            // Matches the members list type that AddInLibrary reports for its list-type category.
            pdwType = (uint)_LIB_LISTTYPE.LLT_MEMBERS;
            return VSConstants.S_OK;
        }

        public int EnumPresentationNodes(uint dwFlags, out IVsEnumNavInfoNodes ppEnum)
        {
            ppEnum = null;
            return VSConstants.E_NOTIMPL;
        }

        public int EnumCanonicalNodes(out IVsEnumNavInfoNodes ppEnum)
        {
            ppEnum = null;
            return VSConstants.E_NOTIMPL;
        }
        #endregion
    }
}
