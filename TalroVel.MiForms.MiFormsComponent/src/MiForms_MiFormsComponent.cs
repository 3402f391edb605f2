/*
 * Declares types nested in the MiForms user control. PendingStroke pairs a form control with its
 * form page and defines an ink-or-erase kind. Encryption turns a password into ciphertext. The
 * delegate types give the signatures for the control's public events and its private callbacks.
 * Outside the control, RecoCert exposes a fixed signed-byte table through a static property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using TalroVel.CalreTo.DataReplication;

namespace TalroVel.MiForms
{
  public partial class MiFormsComponent : UserControl
  {
    protected partial class PendingStroke : MarshalByRefObject
    {
      /// <summary>
      /// Plain pass-through to the backing field, with no null check or validation, so a stroke may
      /// hold no control.
      /// </summary>
      internal FormControl FormControl
      {
        get
        {
          return _FormControl;
        }

        set
        {
          _FormControl = value;
        }
      }

      /// <summary>
      /// Stored independently of FormControl; nothing here checks that the page is the one
      /// containing that control.
      /// </summary>
      internal FormPage FormPage
      {
        get
        {
          return _FormPage;
        }

        set
        {
          _FormPage = value;
        }
      }

      public PendingStroke()
      {
      }

      /// <summary>
      /// The two kinds a pending stroke can be: ink added or ink erased.
      /// </summary>
      internal enum PendingStrokeType
      {
        Ink,
        Erase
      }
    }

    public class Encryption
    {
      /// <summary>
      /// The private constructor blocks instances, so callers use the static EncryptPassword only.
      /// </summary>
      private Encryption()
      {
      }

      /// <summary>
      /// Shared by every EncryptPassword call; changing it changes the output for all passwords
      /// encrypted afterwards.
      /// </summary>
      private static string _RC4Password = "<CONFIG_PASSWORD_KEY>"; //Key used to encrypt and decrypt Config passwords
      /// <summary>
      /// A new engine is created on each call, so calls share no cipher state beyond the static
      /// key.
      /// </summary>
      public static string EncryptPassword(string password)
      {
        RC4Engine oRC4 = new RC4Engine();
        // The key and clear text must both be set before Encrypt runs, and CryptedText is read
        // only after Encrypt, because the result is produced by that call.
        oRC4.EncryptionKey = _RC4Password;
        oRC4.ClearText = password;
        oRC4.Encrypt();
        return oRC4.CryptedText;
      }
    }

    /// <summary>
    /// Private delegate types whose first parameter is the control to act on (validation view,
    /// component or verification view) and whose later parameters carry the form, field or control
    /// to process.
    /// </summary>
    private delegate void UpdateAllLowConfDelegate(UCValidation ucValidation, LoadedForm xForm);
    private delegate void FreeformRecoDelegate(MiFormsComponent xComp, Freeform freeform);

    private delegate void UpdateLowConfDelegate(UCValidation ucValidation, CTextField xField);

    private delegate void ChangeAllFieldsDelegate(UCValidation ucValidation, Form xForm);
    private delegate void AddValidationsDelegate(UCValidation ucValidation, Form xForm);

    /// <summary>
    /// Public event delegates follow the standard sender plus event-args pattern, each with its own
    /// args type.
    /// </summary>
    public delegate void ValidationRuleSatisfiedEventHandler(object sender, ValidationRuleSatisfiedEventArgs e);
    public delegate void ValidationRuleViolatedEventHandler(object sender, ValidationRuleViolatedEventArgs e);
    public delegate void FormValidatedEventHandler(object sender, FormValidatedEventArgs e);
    public delegate void VerificationWindowSizeChangedHandler(object sender, EventArgs e);
    public delegate void ValidationWindowSizeChangedHandler(object sender, System.EventArgs e);
    public delegate void FloatingValidationWindowClosedHandler(object sender, EventArgs e);


    private delegate void RedrawControlDelegate(MiFormsComponent xComp, FormControl xControl);

    private delegate void UpdateVerificationDelegate(UCVerification ucVerification, FormControl xControl, bool bFormClose);
    private delegate void RefreshVisualDelegate(MiFormsComponent xComponent);
    private delegate void CTextFieldRecoDelegate(MiFormsComponent xComp);

    private delegate void EndUpdateDelegate(MiFormsComponent xComponent);

    private delegate void SetPanelScrollDelegate(System.Drawing.Point p);

    private delegate void SetPictureBoxFocusedDelegate(MiFormsComponent xComponent);

    public delegate void ActiveFormChangedEventHandler(object sender, ActiveFormChangedEventArgs e);

    /// <summary>
    /// Three fit choices, Width, Height and Fill, for the control.
    /// </summary>
    public enum FitType
    {
      Width,
      Height,
      Fill
    }

    public delegate void InkEditFontChangedEventHandler(object sender, InkEditFontChangedEventArgs e);
    public delegate void ModeChangeEventHandler(object sender, EventArgs e);

    public delegate void FormOpenEventHandler(object sender, FormOpenEventArgs e);

    public delegate void FormCloseEventHandler(object sender, FormCloseEventArgs e);
    public delegate void FormFinishEventHandler(object sender, FormFinishEventArgs e);
    public delegate void FormDiscardEventHandler(object sender, FormDiscardEventArgs e);
    public delegate void FormSaveEventHandler(object sender, FormSaveEventArgs e);
    public delegate void FormInkAddedEventHandler(object sender, FormInkAddedEventArgs e);
    public delegate void FormInkRemovedEventHandler(object sender, FormInkRemovedEventArgs e);
    public delegate void FormHighlightChangedEventHandler(object sender, FormHighlightChangedEventArgs e);
    public delegate void FormLockChangedEventHandler(object sender, FormLockChangedEventArgs e);
    public delegate void FormDataChangedEventHandler(object sender, FormDataChangedEventArgs e);
    public delegate void FormLoadRequestedEventHandler(object sender, FormLoadRequestedEventArgs e);

    public delegate void PrintRequestedEventHandler(object sender, PrintRequestedEventArgs e);

    public delegate void PicklistItemsChangedEventHandler(object sender, PicklistItemsChangedEventArgs e);
    public delegate void PicklistFontChangedEventHandler(object sender, PicklistFontChangedEventArgs e);

    public delegate void SaveRequestedEventHandler(object sender, SaveRequestedEventArgs e);

    public delegate void GridRowSelectionChangedEventHandler(object sender, GridRowSelectionChangedEventArgs e);
    public delegate void GridPropertiesChangedEventHandler(object sender, GridPropertiesChangedEventArgs e);

    public delegate void AfterPageChangeEventHandler(object sender, AfterPageChangeEventArgs e);
  }

  /// <summary>
  /// Holds only a static byte table; the public constructor adds nothing, since all access goes
  /// through the static Bytes property.
  /// </summary>
  internal sealed class RecoCert
  {
    public RecoCert()
    {
    }

    /// <summary>
    /// Readonly fixes only the field reference, not the array contents.
    /// </summary>
    private static readonly sbyte[] BYTES = new sbyte[]
{
	/* <RECOGNIZER_CERTIFICATE_BYTES> */
};

    /// <summary>
    /// Returns the stored array itself, not a copy, so a caller that writes into it changes what
    /// every later caller reads.
    /// </summary>
    public static sbyte[] Bytes
    {
      get
      {
        return BYTES;
      }
    }
  }
} // namespace TalroVel.MiForms
