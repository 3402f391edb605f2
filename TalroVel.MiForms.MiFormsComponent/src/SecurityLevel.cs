/*
 * Verification outcome levels, with Invalid as 0 so an unset value reads as Invalid.
 */
namespace TalroVel.MiForms
{
   public enum SecurityLevel
   {
      Invalid = 0,
      Unverified = 1,
      Valid = 2
   }
}
