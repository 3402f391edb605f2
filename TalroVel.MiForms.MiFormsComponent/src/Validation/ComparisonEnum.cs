/*
 * Four enums of operation codes: comparison tests from SetTo to HasFileAttachment, then string,
 * date and numeric operations. Every member has an explicit number, so reordering members leaves
 * the values unchanged.
 */
namespace TalroVel.MiForms.Validation
{
   public enum ComparisonEnum
   {
      SetTo = 0,
      Empty = 1,
      Contains = 2,
      StartsWith = 3,
      EndsWith = 4,
      Equal = 5,
      LessThan = 6,
      GreaterThan = 7,
      LessThanOrEqual = 8,
      GreaterThanOrEqual = 9,
      HasInk = 10,
      HasImage = 11,
      HasRecording = 12,
      HasFileAttachment = 13
	}

	public enum StringOpEnum
    {
        Concatenate = 0
    }

    /// <summary>
    /// Add and subtract pairs alternate, so even values add and odd values subtract across all
    /// seven time units.
    /// </summary>
    public enum DateOpEnum
    {
        AddYears = 0,
        SubtractYears = 1,
        AddMonths = 2,
        SubtractMonths = 3,
        AddWeeks = 4,
        SubtractWeeks = 5,
        AddDays = 6,
        SubtractDays = 7,
        AddHours = 8,
        SubtractHours = 9,
        AddMinutes = 10,
        SubtractMinutes = 11,
        AddSeconds = 12,
        SubtractSeconds = 13
    }

    public enum NumericOpEnum
    {
        Add = 0,
        Subtract = 1,
        Multiply = 2,
        Divide = 3
    }
}
