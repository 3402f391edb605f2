namespace TalroVel.MiForms
{
   /// <summary>
   /// Enumeration for rendering PDF as vector or as bitmaps.
   /// </summary>
   public enum PDFType
   {
      /// <summary>
      /// Bitmap is zero and therefore the default when no type is chosen.
      /// </summary>
      Bitmap = 0,
      Vector = 1
   }
}
