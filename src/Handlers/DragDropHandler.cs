using System.Collections.Generic;
using System.Drawing;
using CefSharp;
using CefSharp.Enums;

namespace LandaTix.Code.Handlers
{
    /// <summary>
    /// Keeps the page's draggable areas (CSS -webkit-app-region: drag) as one region, which the
    /// borderless forms test a mouse press against to start dragging the window.
    /// </summary>
    public class DragDropHandler : IDragHandler
    {
        public Region draggableRegion = null;

        public bool OnDragEnter(IWebBrowser chromiumWebBrowser, IBrowser browser, IDragData dragData, DragOperationsMask mask)
        {
            return false;
        }

        public void OnDraggableRegionsChanged(IWebBrowser chromiumWebBrowser, IBrowser browser, IList<DraggableRegion> regions)
        {
            Region region = null;
            if (regions != null && regions.Count > 0)
            {
                foreach (var r in regions)
                {
                    if (region == null)
                        region = new Region(Rectangle.Empty);
                    var rect = new Rectangle(r.X, r.Y, r.Width, r.Height);
                    if (r.Draggable)
                        region.Union(rect);
                    else
                        region.Exclude(rect);
                }
            }
            draggableRegion = region;
        }
    }
}
