// Stand-in for Esri ArcGIS Runtime for Xamarin.Forms (not served): licence, geometry, map, graphics, symbols, callouts; nothing is downloaded or drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;

namespace Esri.ArcGISRuntime
{
    public enum LicenseStatus { Invalid, Valid }

    public static class ArcGISRuntimeEnvironment
    {
        // No key passes this check: the runtime stays unlicensed and the map runs on as with no licence.
        public static LicenseStatus SetLicense(string licenseKey)
        {
            return LicenseStatus.Invalid;
        }
    }
}

namespace Esri.ArcGISRuntime.Data
{
    public interface GeoElement { }
}

namespace Esri.ArcGISRuntime.Location
{
    // SiteTable.xaml.cs imports this namespace and calls nothing in it.
    public abstract class LocationDataSource { }
}

namespace Esri.ArcGISRuntime.Geometry
{
    public class SpatialReference
    {
        /// <summary>
        /// The wkid is dropped here, while the ArcGIS Runtime class keeps it as its Wkid.
        /// </summary>
        public SpatialReference(int wkid) { }
    }

    public static class SpatialReferences
    {
        public static SpatialReference Wgs84 { get; } = new SpatialReference(4326);
    }

    public abstract class Geometry
    {
        public SpatialReference SpatialReference { get; protected set; }
    }

    public class MapPoint : Geometry
    {
        public MapPoint(double x, double y, SpatialReference spatialReference)
        {
            X = x;
            Y = y;
            SpatialReference = spatialReference;
        }
        public double X { get; }
        public double Y { get; }
    }

    public class Envelope : Geometry
    {
        public Envelope(MapPoint center, double width, double height)
        {
            XMin = center.X - width / 2;
            XMax = center.X + width / 2;
            YMin = center.Y - height / 2;
            YMax = center.Y + height / 2;
            SpatialReference = center.SpatialReference;
        }
        public double XMin { get; }
        public double XMax { get; }
        public double YMin { get; }
        public double YMax { get; }
        public double Width => XMax - XMin;
        public double Height => YMax - YMin;
    }
}

namespace Esri.ArcGISRuntime.Mapping
{
    public abstract class Layer
    {
        /// <summary>
        /// Completes at once without reading the layer's source, whereas loading an ArcGIS Runtime
        /// layer fetches its service metadata and can fail.
        /// </summary>
        public Task LoadAsync() => Task.CompletedTask;
    }

    public class ArcGISTiledLayer : Layer
    {
        public ArcGISTiledLayer(Uri uri) { Source = uri; }
        public Uri Source { get; }
    }

    public class Basemap
    {
        public Basemap(Layer baseLayer) { BaseLayers.Add(baseLayer); }
        public IList<Layer> BaseLayers { get; } = new List<Layer>();
    }

    public class Viewpoint
    {
        public Viewpoint(Envelope targetExtent) { TargetGeometry = targetExtent; }
        public Envelope TargetGeometry { get; }
    }

    public class Map
    {
        public Map(Basemap basemap) { Basemap = basemap; }
        public Basemap Basemap { get; }
        public Viewpoint InitialViewpoint { get; set; }

        public async Task LoadAsync()
        {
            foreach(Layer layer in Basemap.BaseLayers)
                await layer.LoadAsync();
        }
    }

    public class IdentifyGraphicsOverlayResult
    {
        public IdentifyGraphicsOverlayResult(IReadOnlyList<Graphic> graphics)
        {
            Graphics = graphics;
        }
        public IReadOnlyList<Graphic> Graphics { get; }
    }
}

namespace Esri.ArcGISRuntime.Symbology
{
    public abstract class Symbol { }

    public class PictureMarkerSymbol : Symbol
    {
        public PictureMarkerSymbol(Uri uri) { Uri = uri; }
        public Uri Uri { get; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double OffsetY { get; set; }

        // Nothing is drawn: the swatch is the symbol's picture.
        public Task<RuntimeImage> CreateSwatchAsync(double screenScale) => Task.FromResult(new RuntimeImage(Uri));
    }
}

namespace Esri.ArcGISRuntime.UI
{
    public class RuntimeImage
    {
        public RuntimeImage(Uri uri) { Source = uri; }
        public Uri Source { get; }
        public Task LoadAsync() => Task.CompletedTask;
    }

    public class Graphic : GeoElement
    {
        public Graphic(Geometry.Geometry geometry, Symbol symbol)
        {
            Geometry = geometry;
            Symbol = symbol;
        }
        public Geometry.Geometry Geometry { get; set; }
        public Symbol Symbol { get; set; }
        public IDictionary<string, object> Attributes { get; } = new Dictionary<string, object>();
    }

    public class GraphicsOverlay
    {
        public ObservableCollection<Graphic> Graphics { get; } = new ObservableCollection<Graphic>();
    }

    public class CalloutDefinition
    {
        public CalloutDefinition(string title, string detail)
        {
            Title = title;
            Detail = detail;
        }
        public string Title { get; set; }
        public string Detail { get; set; }
        public RuntimeImage ButtonImage { get; set; }
        public Action<object> OnButtonClick { get; set; }
    }
}
