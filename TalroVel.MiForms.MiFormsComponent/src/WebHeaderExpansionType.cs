namespace TalroVel.MiForms
{
   /// <summary>
   /// Enumeration for web header options.
   /// </summary>
   public enum WebHeaderExpansionType
   {
      /// <summary>
      /// Header should start closed.
      /// </summary>
      StartClosed = 0,
      /// <summary>
      /// Header should start open.
      /// </summary>
      StartOpen = 1,
      /// <summary>
      /// Header should always be open.
      /// </summary>
      AlwaysOpen = 2
   }
}
