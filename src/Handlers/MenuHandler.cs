/*
 * Replaces the browser's default right-click menu with a short edit menu built from the edit and
 * type flags of the clicked spot, plus a developer-tools entry shown only for three fixed account
 * IDs. Picking that entry opens the developer tools in OnContextMenuCommand, and every other pick
 * falls through to the engine's built-in handling because that method returns false.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Res;
using System;

namespace LandaTix.Code.Handlers
{
    internal class MenuHandler : IContextMenuHandler
    {
        void IContextMenuHandler.OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
            try
            {
                // Clearing first drops every default entry, so only the items added below ever
                // appear.
                model.Clear();

                ContextMenuEditState editFlags = parameters.EditStateFlags;
                ContextMenuType typeFlags = parameters.TypeFlags;

                // Each capability is tested with a bitwise AND, and any nonzero result means the
                // flag is set.
                bool undo = (editFlags & ContextMenuEditState.CanUndo) > 0;
                bool copy = (editFlags & ContextMenuEditState.CanCopy) > 0;
                bool cut = (editFlags & ContextMenuEditState.CanCut) > 0;
                bool paste = (editFlags & ContextMenuEditState.CanPaste) > 0;
                bool delete = (editFlags & ContextMenuEditState.CanDelete) > 0;
                bool selectAll = (editFlags & ContextMenuEditState.CanSelectAll) > 0;

                bool isEditable = (typeFlags & ContextMenuType.Editable) > 0;

                // Undo is offered only in editable fields and is followed by a separator that
                // parts it from the clipboard items.
                if (isEditable && undo)
                {
                    model.AddItem(CefMenuCommand.Undo, String.Format("{0}", Res.Public.String21));
                    model.AddSeparator();
                }

                // Cut, copy, paste and delete each depend only on their own flag, so selected
                // plain page text may show just Copy.
                if (cut) model.AddItem(CefMenuCommand.Cut, String.Format("{0}", Res.Public.String22));

                if (copy) model.AddItem(CefMenuCommand.Copy, String.Format("{0}", Res.Public.String23));

                if (paste) model.AddItem(CefMenuCommand.Paste, String.Format("{0}", Res.Public.String24));

                if (delete) model.AddItem(CefMenuCommand.Delete, String.Format("{0}", Res.Public.String25));

                if (isEditable && selectAll)
                {
                    // The separator is added only when something precedes it, so the menu never
                    // opens with a divider.
                    if (model.Count > 0) model.AddSeparator();

                    model.AddItem(CefMenuCommand.SelectAll, String.Format("{0}", Res.Public.String26));
                }

                // Only these three account IDs get the developer-tools entry.
                if (Config.AccountID == 121111 || Config.AccountID == 100162 || Config.AccountID == 100000)
                {
                    if (model.Count > 0) model.AddSeparator();

                    // Custom ids start at UserFirst, and this UserFirst + 1 must match the id
                    // checked in OnContextMenuCommand.
                    model.AddItem(CefMenuCommand.UserFirst + 1, String.Format("{0}", Res.Public.String27));
                }
            }
            catch (Exception ex)
            {
                // Any error is logged and swallowed, and the menu keeps whatever items were added
                // before it.
                LogHelper.Log("Exception " + ex.ToString());
            }
        }

        bool IContextMenuHandler.OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            #region 自定义菜单事件

            if (commandId == CefMenuCommand.UserFirst + 1)
            {
                browser.ShowDevTools();
            }

            if (commandId == CefMenuCommand.UserFirst + 2)
            {
                browser.CloseDevTools();
            }

            #endregion

            // Returning false lets the engine run built-in commands such as Copy or Paste itself.
            return false;
        }

        void IContextMenuHandler.OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {

        }

        bool IContextMenuHandler.RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            // Returning false keeps the engine's own menu display, which shows the model built in
            // OnBeforeContextMenu.
            return false;
        }
    }
}
