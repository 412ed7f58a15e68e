// Stand-in for Xamarin.Forms (not served): image sources (the file name is kept, nothing is loaded).
using System;

namespace Xamarin.Forms
{
    [TypeConverter(typeof(ImageSourceConverter))]
    public abstract partial class ImageSource : Element
    {
        public virtual bool IsEmpty => false;

        public static FileImageSource FromFile(string file) => new FileImageSource { File = file };
        /// <summary>
        /// Every string becomes a file source in this stub, URLs too; Xamarin.Forms turns an
        /// absolute URI whose scheme is not file into a UriImageSource.
        /// </summary>
        public static implicit operator ImageSource(string source) => source == null ? null : FromFile(source);
    }

    [TypeConverter(typeof(FileImageSourceConverter))]
    public sealed partial class FileImageSource : ImageSource
    {
        public static readonly BindableProperty FileProperty = BindableProperty.Create(nameof(File), typeof(string), typeof(FileImageSource), null);

        public string File { get => (string)GetValue(FileProperty); set => SetValue(FileProperty, value); }
        public override bool IsEmpty => string.IsNullOrEmpty(File);

        public static implicit operator FileImageSource(string file) => file == null ? null : (FileImageSource)FromFile(file);
        public static implicit operator string(FileImageSource file) => file?.File;
        public override string ToString() => "File: " + File;
    }

    public sealed partial class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => value == null ? null : (ImageSource)value;
    }

    public sealed partial class FileImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => value == null ? null : (FileImageSource)value;
    }
}
