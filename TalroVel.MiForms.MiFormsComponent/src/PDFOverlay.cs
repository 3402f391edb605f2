namespace TalroVel.MiForms
{
   /// <summary>
   /// Enumeration type of horizontal alignment options for printing overlays on
   /// top of an existing PDF stream.
   /// </summary>
   public enum PDFOverlayAlign
   {
      /// <summary>
      /// Align text with left margin.
      /// </summary>
      Left = 0,
      /// <summary>
      /// Align the text in the center of the page.
      /// </summary>
      Center = 10,
      /// <summary>
      /// Align the text with the right margin.
      /// </summary>
      Right = 20
   }

   /// <summary>
   /// Enumeration type of vertical alignment options for printing overlays on
   /// top of an existing PDF stream.
   /// </summary>
   public enum PDFOverlayVAlign
   {
      /// <summary>
      /// Align with the top margin.
      /// </summary>
      Top = 0,
      /// <summary>
      /// Align in the middle of the page.
      /// </summary>
      Middle = 10,
      /// <summary>
      /// Align with the bottom margin.
      /// </summary>
      Bottom = 20
   }
}
