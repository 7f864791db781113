// Stand-in for Android.Util (Mono.Android): attribute sets, display metrics, dimensions, log.
using System;
using System.Collections.Generic;

namespace Android.Util
{
    /// <summary>The attributes of a view element of a layout file (name without prefix → value).</summary>
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
        public float ScaledDensity { get; set; }
        public int DensityDpi { get; set; }
        public float Xdpi { get; set; }
        public float Ydpi { get; set; }

        public void SetTo(DisplayMetrics o) { o.CopyTo(this); }

        internal void CopyTo(DisplayMetrics o)
        {
            o.WidthPixels = WidthPixels; o.HeightPixels = HeightPixels; o.Density = Density; o.ScaledDensity = ScaledDensity;
            o.DensityDpi = DensityDpi; o.Xdpi = Xdpi; o.Ydpi = Ydpi;
        }
    }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public class TypedValue : Java.Lang.Object
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In: return value * metrics.Xdpi;
                case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
                // A unit outside the enum gives value back here; Android's ApplyDimension gives 0
                // for it.
                default: return value;
            }
        }
    }
}
