namespace DrareNex
{
    /// <summary>
    /// Makes it possible to convert a System.Drawing.Image
    /// to a stdole.IPictureDisp.
    /// </summary>
    // Since this class provides only static methods, we make all of the
    // instance constructors private to prevent the class from being
    // creatable.
    public sealed partial class ConvertImage
    {
    }
}
