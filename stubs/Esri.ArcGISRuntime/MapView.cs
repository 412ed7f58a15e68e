// Stand-in for Esri ArcGIS Runtime for Xamarin.Forms (not served): the MapView control; nothing is drawn, the host taps it and presses its callout's button.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI;
using Point = Xamarin.Forms.Point;
using View = Xamarin.Forms.View;

namespace Esri.ArcGISRuntime.Xamarin.Forms
{
    public class GeoViewInputEventArgs : EventArgs
    {
        public GeoViewInputEventArgs(Point position, MapPoint location)
        {
            Position = position;
            Location = location;
        }
        public Point Position { get; }
        public MapPoint Location { get; }
    }

    public class MapView : View
    {
        // Screen size used while no layout has given the view one.
        public const double DefaultWidth = 400, DefaultHeight = 800;

        public Map Map { get; set; }
        public ObservableCollection<GraphicsOverlay> GraphicsOverlays { get; } = new ObservableCollection<GraphicsOverlay>();
        public event EventHandler<GeoViewInputEventArgs> GeoViewTapped;

        public bool IsCalloutVisible { get; private set; }
        public CalloutDefinition Callout { get; private set; }
        public GeoElement CalloutElement { get; private set; }

        double ScreenWidth => Width > 0 ? Width : DefaultWidth;
        double ScreenHeight => Height > 0 ? Height : DefaultHeight;

        // The map's initial extent fits the view (same scale on both axes), centred.
        (double cx, double cy, double unitsPerPixel) Transform()
        {
            // This stub always converts positions through the map's initial viewpoint extent, so
            // they ignore any later pan or zoom; an ArcGIS Runtime MapView converts through the
            // area it currently shows.
            Envelope e = Map.InitialViewpoint.TargetGeometry;
            return ((e.XMin + e.XMax) / 2, (e.YMin + e.YMax) / 2, Math.Max(e.Width / ScreenWidth, e.Height / ScreenHeight));
        }

        public Point LocationToScreen(MapPoint location)
        {
            var (cx, cy, upp) = Transform();
            return new Point(ScreenWidth / 2 + (location.X - cx) / upp, ScreenHeight / 2 - (location.Y - cy) / upp);
        }

        public MapPoint ScreenToLocation(Point screenPoint)
        {
            var (cx, cy, upp) = Transform();
            return new MapPoint(cx + (screenPoint.X - ScreenWidth / 2) * upp, cy - (screenPoint.Y - ScreenHeight / 2) * upp,
                Map.InitialViewpoint.TargetGeometry.SpatialReference);
        }

        public Task<IdentifyGraphicsOverlayResult> IdentifyGraphicsOverlayAsync(GraphicsOverlay graphicsOverlay, Point screenPoint,
            double tolerance, bool returnPopupsOnly, long maximumResults)
        {
            // Only graphics with point geometry can be found here, and returnPopupsOnly is
            // ignored; ArcGIS Runtime also identifies graphics with line and polygon geometry.
            List<Graphic> found = graphicsOverlay.Graphics.ToList()
                .Where(g => g.Geometry is MapPoint)
                .Select(g => (g, d: Distance(LocationToScreen((MapPoint)g.Geometry), screenPoint)))
                .Where(x => x.d <= tolerance)
                .OrderBy(x => x.d)
                .Take((int)maximumResults)
                .Select(x => x.g)
                .ToList();
            return Task.FromResult(new IdentifyGraphicsOverlayResult(found));
        }

        static double Distance(Point a, Point b) => Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));

        public void ShowCalloutForGeoElement(GeoElement element, Point tapPosition, CalloutDefinition definition)
        {
            // The tap position is ignored here; the stub only records the element and the
            // definition.
            CalloutElement = element;
            Callout = definition;
            IsCalloutVisible = true;
        }

        public void DismissCallout()
        {
            IsCalloutVisible = false;
            Callout = null;
            CalloutElement = null;
        }

        // Host: a finger taps the view at a screen point, or where a map location shows.
        public void Tap(Point screenPoint) => GeoViewTapped?.Invoke(this, new GeoViewInputEventArgs(screenPoint, ScreenToLocation(screenPoint)));

        public void Tap(MapPoint location) => Tap(LocationToScreen(location));

        // Host: a finger presses the button of the shown callout.
        public void PressCalloutButton()
        {
            if(IsCalloutVisible)
                Callout.OnButtonClick?.Invoke(CalloutElement);
        }
    }
}
