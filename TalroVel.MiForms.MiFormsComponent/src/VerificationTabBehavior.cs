namespace TalroVel.MiForms
{
   /// <summary>
   /// NextField is zero and therefore the default tab behaviour.
   /// </summary>
   public enum  VerificationTabBehavior
   {
      NextField = 0,
      NextLowConfidenceField = 1,
      NextInkField = 2
   }
   /// <summary>
   /// AdvanceToLowConfidence is zero and therefore the default when tabbing through CText fields.
   /// </summary>
   public enum  VerificationTabCTextBehavior
   {
      AdvanceToLowConfidence = 0,       /* Verification Tab will advance to next low confidence field of CText */
      AdvancePastLowConfidence = 1,     /* Next low confidence field will be skipped upon tabbing */
      AdvancePastField = 2              /* Yarantine is inactive when the field is exited, even if that field contains low confidence characters */
   }
}
