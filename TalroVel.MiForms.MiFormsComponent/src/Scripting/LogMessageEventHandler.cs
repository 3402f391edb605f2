namespace TalroVel.MiForms.Scripting
{
   /// <summary>
   /// Represents the method that will handle the LogMessage event of a form.
   /// </summary>
   /// <param name="sender">The object source of the event.</param>
   /// <param name="e">The LogMessageEventArgs that contains the event data.</param>
   public delegate void LogMessageEventHandler(object sender, LogMessageEventArgs e);
}
