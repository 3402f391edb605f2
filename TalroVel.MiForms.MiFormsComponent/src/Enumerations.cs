/*
 * Declares the enumerations used across the forms component: bubbles, hotspots, feedback, data
 * paths, text, freeform and checkbox fields, image maps, grids, calendars and gestures. It also
 * declares a delegate for date/time validation events. Enums and the delegate with no access
 * modifier are internal to the assembly, and the rest are public. Members without initializers
 * take consecutive values from the previous one, so inserting a member renumbers every later
 * member wherever these values are handled as integers.
 */
using System;

namespace TalroVel.MiForms
{
	#region BubbleGroupType
	enum BubbleGroupType
	{
		Undefined,
		Form_ID,
		Data,
	}
	#endregion

	#region BubbleType
	enum BubbleType
	{
		Undefined,
		Start,
		End,
		Data,
	}
	#endregion

	#region GridViewType
	/// <summary>
	/// The values are 0 and 10 rather than consecutive, so any integer converted to this type must
	/// be one of those two. A field left at its default reads as Popup.
	/// </summary>
	public enum GridViewType
	{
		Popup = 0,
		Inline = 10,
	}
	#endregion

	#region AudioDataFormat
	enum AudioDataFormat
	{
		Undefined = 0,
		/// <summary>
		/// After the explicit Undefined = 0, the numbering is implicit: WAV is 1 and MP3 is 2.
		/// </summary>
		WAV,
		MP3
	}
	#endregion

	#region BusinessRuleScope:
	enum BusinessRuleScope
	{
		Undefined,
		Client,
		Server
	}
	#endregion

	#region BusinessRuleType:
	enum BusinessRuleType
	{
		Undefined,
		Validation,
		Assignment,
		TextAssignment,
		Extension,
		Action
	}
	#endregion
	#region CTextBox
	enum CTextDictionaryMode
	{
		Undefined,
		Coerce,
		Suggest,
		Hybrid
	}

	#region Text Box Type
	/// <summary>
	/// Text box type.
	/// </summary>
public	enum CTextBoxType
	{
		/// <summary> No type specified.</summary>
		Undefined = 0,
		/// <summary> Allow only alphabetical characters. </summary>
		Alpha,
		/// <summary> Allow only alphabetical characters and extended characters. </summary>
		AlphaExt,
		/// <summary> Allow only alphabetical and numeric characters. </summary>
		AlphaNumeric,
		/// <summary> Allow only alphabetical, numeric and extended characters. </summary>
		AlphaExtNumeric,
		/// <summary> Allow only numeric characters. </summary>
		Numeric,
		/// <summary> Allow only numeric and extended characters. </summary>
		NumericExt,
		/// <summary> Allow any character that can be represented in Unicode. </summary>
		Unicode
	}
	#endregion
	#endregion
	#region GPSType
	/// <summary>
	/// None is 0, so an unset GPSType field reads as None.
	/// </summary>
	[Serializable]
	public enum GPSType 
	{
		None = 0,
		NMEA_0183_v22 = 1
	}
	#endregion	
	#region DataPathType:

	/// <summary>
	/// The numbering is implicit and runs from Undefined = 0 through SQL = 19; for example, XML is
	/// 3 and PDF is 15.
	/// </summary>
	public enum DataPathType
	{
		Undefined,
		ODBC,
		CSV,
		XML,
		Image,
		InkML,
		Teleform,
		OutlookTask,
		OutlookMail,
		OutlookContact,
		OutlookAppointment,
		MSJet,
		Extension,
		SendToServer,
		MiFormsExport,
		PDF,
		XPath,
		CDISC,
		WorkplaceForms,
		SQL
	}

	#endregion

	#region DataPathScope:

	public enum DataPathScope
	{
		Undefined,
		Client,
		Server
	}

	#endregion

	#region DataMapFieldType:

	public enum DataMapFieldType
	{
		Undefined,
		Integer,
		Bit,
		Text
	}

	#endregion

	#region HotspotType
	/// <summary>
	/// The combined names are ordinary sequential values, not bit flags. FormID is 1, Page is 2,
	/// Calibrate is 3 and FormID_Page is 4, so FormID | Page gives 3, which is Calibrate. A
	/// combination has to be chosen by its own member.
	/// </summary>
	public enum HotspotType
	{
		Undefined,
		FormID,
		Page,
		Calibrate,
		FormID_Page,
		FormID_Calibrate,
		Page_Calibrate,
		FormID_Page_Calibrate,
		Save,
		Finish,
		Continue,
		CorrectionMode,
		SingleCorrection,
		CorrectControl,
		Extension,
		IRSend,
		AnnotationRecord,
		AnnotationStop,
		AnnotationPlay,
		PenProperties,
		Script,
		WebValidation,
		Section
	}
	#endregion

	#region HotspotUseType
	enum HotspotUseType
	{
		Undefined,
		Required,
		OncePerPage,
		Optional
	}
	#endregion
	
	#region HotspotCalibrationType
	enum HotspotCalibrationType
	{
		Undefined,
		Writer,
		Document
	}
	#endregion


	#region HotspotDocumentCalibrationType
	enum HotspotDocumentCalibrationType
	{
		Undefined,
		Intersession,
		Intrasession
	}
	#endregion HotspotDocumentCalibrationType

	#region FeedbackType
	enum FeedbackType
	{
		Undefined,
		Speech,
		Dialog,
		LEDFlash,
		ScreenFlash,
		SystemBeep
	}
	#endregion

	#region FeedbackSpeakAsType
	enum FeedbackSpeakAsType
	{
		Undefined,
		Characters,
		Words
	}
	#endregion

	#region CTextFieldFormat:

	public enum CTextFieldFormat
	{
		Undefined,
		Numeric,
		Template,
		Text
	}
	#endregion

	#region CTextRenderTypeEngine:

	public enum CTextRenderType
	{
		NoRender,
		FieldValues,
		CleanInk,
		AllInk
	}
	#endregion

	#region CTextFieldRecognitionBehavior:
	[Serializable]
	public enum CTextFieldRecognitionBehavior
	{
		/// <summary>
		/// Default is 0, so an unset field reads as Default. None is the last value, 4, unlike
		/// GPSType where None is 0.
		/// </summary>
		Default,
		BoxThenGroup,
		GroupOnly,
		DigitalPenBatched,
		None
	}
	#endregion

	#region FreeformType:

	public enum FreeformType
	{
		Diagram,
		Signature,
		Text
	}
	#endregion

	#region FreeformRenderType:

	public enum FreeformRenderType
	{
		NoRender,
		FieldValues,
		InkIfNoText,
		Ink
	}
	#endregion

	#region FreeformRecognitionBehavior:
	[Serializable]
	public enum FreeformRecognitionBehavior
	{
		Default,
		AutoRecognizeOnly,
		DigitalPenBatched,
		None
	}
	#endregion
	#region CheckboxRenderType:
	public enum CheckboxRenderType
	{
		NoRender,
		Symbol,
		CleanInk,
		AllInk,
		SymbolAndCleanInk,
		SymbolAndAllInk
	}
	#endregion
	#region DataResourceBindingType:

	/// <summary>
	/// The numbering starts at 1, so the default value 0 matches no member. These are not flags
	/// either: Read | ReadWrite is 3, which is Write.
	/// </summary>
	public enum DataResourceBindingType
	{
		Read = 1,
		ReadWrite = 2,
		Write = 3
	}

	#endregion

	#region DataType:

	/// <summary>
	/// Undefined is -1 while String is 0, so a DataType field left at its default reads as String,
	/// not Undefined. The other members are spaced 20 apart.
	/// </summary>
	public enum DataType
	{
		Undefined = -1,
		String = 0,
		Number = 20,
		Date = 40,
		Time = 60,
		DateTime = 80
	}
	#endregion

	#region CustomLexiconType:

	public enum CustomLexiconType
	{
		Wordlist,
		RegularExpression,
		Resource
	}
	#endregion

	#region GridColumnType:

	public enum GridColumnType
	{
		Text,
		Checkbox,
		Picklist,
		Image
	}
	#endregion

	#region InkDataEntryMode:
	public enum InkDataEntryMode
	{
		Undefined,
		Ink,
		Stylus,
		Carryover,
		Preload
	}
	#endregion

	#region DataEntryMode:
	public enum DataEntryMode
	{
		Undefined,
		Ink,
		Stylus,
		Barcode,
		GPS,
		Picklist,				
		Carryover,
		Preload,
		External,
		Audio,
		Verification,
		Keyboard
	}
	#endregion

	#region InkDataType:

	public enum InkDataType
	{
		Absolute,
		Relative
	}

	#endregion

	#region ImageMapFormat:
	public enum ImageMapFormat
	{
		Undefined = 0,
		JPEG,
		BMP,
		TIFF,
		PNG,
		GIF
	}
	#endregion


	#region ImageMapViewMode:
	public enum ImageMapViewMode
	{
		Undefined = 0,
		FieldValues,
		CleanInk,
		AllInk
	}
	#endregion

	#region ImageMapOutputType:
	public enum ImageMapOutputType
	{
		Undefined = 0,
		Filename,
		Binary,
		MIME
	}
	#endregion
	#region ImageMapType:
	public enum ImageMapType
	{
		Undefined,
		Page,
		Field,
		Region
	}
	#endregion

	#region CalendarModeValue:
	public enum CalendarModeValue
	{
		Display = 0,
		Hide
	}
	#endregion
	#region CalendarType:
	public enum CalendarType
	{
		Picker = 0,
		Drumroll
	}
	#endregion

	#region GridWidthType:

	public enum GridWidthType
	{
		Pixels,
		Percent
	}
	#endregion

	#region GestureDirection:
	public enum GestureDirection
	{
		Left = 0,
		Right,
		Up,
		Down
	}
	#endregion

	#region CardinalDirection


	public enum CardinalDirection
	{
		North = 0,
		South,
		East,
		West
	}

	#endregion

	#region HTTPSValues:
	/// <summary>
	/// WhenAvailable is 1, Always is 2 and Never is 3, so the default value 0 names no member.
	/// </summary>
	public enum HTTPSValues
	{
		WhenAvailable	= 1,
		Always,
		Never
	}
	#endregion

	#region DateTimeValidationEventHandler:

	/// <summary>
	/// Handlers receive the object raising the event and a DateTimeValidationEventArgs.
	/// </summary>
	delegate void DateTimeValidationEventHandler(Object  sender, DateTimeValidationEventArgs  e);
	#endregion
}
