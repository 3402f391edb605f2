namespace TalroVel.MiForms
{
    /// <summary>
    /// RenderType options
    /// </summary>
    public enum RenderType
    {
        /// <summary>
        /// Do not render any ink on the form, render only the user-entered form data
        /// </summary>
        FieldValues = 0,
        /// <summary>
        /// Performs No Ink Cleaning.  Renders the form after having filled it with the data, 
        /// rendering only the scribbles (all user-entered, non field-related ink).
        /// Field-related ink (like signatures and drawings that are bound to Ink controls)
        /// are not rendered.
        /// </summary>
        CleanInk = 1,
        /// <summary>
        /// Render the complete form, all ink, filled with all the data.
        /// </summary> 
		AllInk = 2,
        /// <summary>
        /// Render the ink as it was written, without the field data (the canvas default).
        /// </summary>
        RawInk = 3
    }
}
