using System;

namespace TalroVel.MiForms
{
   /// <summary>
   /// Type for defining the aplication-level scope.
   /// </summary>
   public enum Scope
   {
     /// <summary>
      /// Unidentified scope.
      /// </summary>
      Unknown = 0,
      /// <summary>
      /// Client-side PC or device.
      /// </summary>
      Client = 1,
      /// <summary>
      /// Individual-person authorized application.
      /// </summary>
      Agent = 2,
      /// <summary>
      /// MetaFrame/TSE-type application server.
      /// </summary>
      Session_Viewer = 3,
      /// <summary>
      /// Designer test form.
      /// </summary>
      Designer_Test_Form = 4,
      /// <summary>
      /// Floating narrative application.
      /// </summary>
      Floating_Narrative = 5,
      /// <summary>
      /// Members without summaries still carry fixed numbers; Other uses 255 to sit apart from the
      /// numbered run.
      /// </summary>
      Server_Processing = 6,
      Server_WebForms = 7,
      Server_WebForms_Mobile = 8,
      Server_WebForms_Mobile_Caching = 9,
      Server_Sync = 10,
      Other = 255
   }

}
