using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using TalroVel.InteropServices;
using TalroVel.MiInterface;
using TalroVel.MiInterface.UpdaterAPI;
using TalroVel.MiCaptureForms;
using TalroVel.MiCaptureForms.Validations;
using TalroVel.MiCaptureForms.Verifications;
using ICSharpCode.SharpZipLib.Zip;

namespace TalroVel.MiForms
{
  public partial class MiFormsComponent : UserControl
  {
    protected partial class PendingStroke : MarshalByRefObject
    {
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

      internal enum PendingStrokeType
      {
        Ink,
        Erase
      }
    }

    public class Encryption
    {
      private Encryption()
      {
      }

      private static string _RC4Password = "<CONFIG_PASSWORD_KEY>"; //Key used to encrypt and decrypt Config passwords
      public static string EncryptPassword(string password)
      {
        RC4Engine oRC4 = new RC4Engine();
        oRC4.EncryptionKey = _RC4Password;
        oRC4.ClearText = password;
        oRC4.Encrypt();
        return oRC4.CryptedText;
      }
    }

    internal class RC4Engine
    {
      private string m_sEncryptionKey = "";
      private string m_sEncryptionKeyAscii = "";
      public static long m_nBoxLen = 255;
      protected byte[] m_nBox = new byte[m_nBoxLen];
      private string m_sClearText = "";
      private string m_sCryptedText = "";

      public RC4Engine()
      {

      }

      public string EncryptionKey
      {
        get
        {
          return m_sEncryptionKey;
        }
        set
        {
          if (m_sEncryptionKey != value)
          {
            m_sEncryptionKey = value;
            long a = 0;
            System.Text.Encoding ascii = System.Text.Encoding.ASCII;
            System.Text.Encoding unicode = System.Text.Encoding.Unicode;

            byte[] InputBytes = unicode.GetBytes(m_sEncryptionKey) ;
            byte[] myASCIIEncoded = System.Text.Encoding.Convert(unicode, ascii, InputBytes);
            char[] asciiChars = new char[ascii.GetCharCount(myASCIIEncoded, 0, myASCIIEncoded.Length)];
            ascii.GetChars(myASCIIEncoded, 0, myASCIIEncoded.Length, asciiChars, 0);
            m_sEncryptionKeyAscii = new string(asciiChars);

            long keylen = m_sEncryptionKey.Length;

            for (long i = 0; i < m_nBoxLen; i++)
            {
              m_nBox[i] = (byte)i;
            }
            for (long i = 0; i < m_nBoxLen; i++)
            {
              a = (a + (long)m_nBox[i] + (long)asciiChars[i % keylen]) % m_nBoxLen;
              byte tmp = m_nBox[i];
              m_nBox[i] = m_nBox[a];
              m_nBox[a] = tmp;
            }


          }
        }
      }

      public string ClearText
      {
        get
        {
          return m_sClearText;
        }
        set
        {
          if (m_sClearText != value)
          {
            m_sClearText = value;
          }
        }
      }

      public string CryptedText
      {
        get
        {
          return m_sCryptedText;
        }
        set
        {
          if (m_sCryptedText != value)
          {
            m_sCryptedText = value;
          }
        }
      }

      public bool Encrypt()
      {
        bool xReturn = true;
        try
        {
          long a = 0;
          long j = 0;
          System.Text.Encoding enc = System.Text.Encoding.Default;
          byte[] cText = enc.GetBytes(m_sClearText);
          byte[] cell = new byte[cText.Length];
          byte[] nBoxTemp = new byte[m_nBoxLen];
          m_nBox.CopyTo(nBoxTemp, 0);
          long n;
          byte x;
          for (long i = 0; i < cText.Length; i++)
          {
            a = (a + 1) % m_nBoxLen;
            j = (j + (long)nBoxTemp[a]) % m_nBoxLen;
            byte tmp = nBoxTemp[a];
            nBoxTemp[a] = nBoxTemp[j];
            nBoxTemp[j] = tmp;
            x = cText[i];
            n = (nBoxTemp[a] + nBoxTemp[j]) % m_nBoxLen;
            Byte y = nBoxTemp[n];
            cell[i] = (byte)((int)x ^ y);
          }
          char[] chars = new char[enc.GetCharCount(cell, 0, cell.Length)];
          enc.GetChars(cell, 0, cell.Length, chars, 0);
          m_sCryptedText = new string(chars);

        }
        catch
        {
          xReturn = false;
        }
        return xReturn;
      }

      public bool Decrypt()
      {
        bool xReturn = true;
        try
        {
          m_sClearText = m_sCryptedText;
          m_sCryptedText = "";
          if (xReturn = Encrypt())
          {
            m_sClearText = m_sCryptedText;
          }
        }
        catch
        {
          xReturn = false;
        }
        return xReturn;

      }
    }  //class RC4Engine

    private delegate void UpdateAllLowConfDelegate(UCValidation ucValidation, LoadedForm xForm);
    private delegate void FreeformRecoDelegate(MiFormsComponent xComp, Freeform freeform);

    private delegate void UpdateLowConfDelegate(UCValidation ucValidation, CTextField xField);

    private delegate void ChangeAllFieldsDelegate(UCValidation ucValidation, Form xForm);
    private delegate void AddValidationsDelegate(UCValidation ucValidation, Form xForm);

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

    private delegate void SetPanelScrollDelegate(Point p);

    private delegate void SetPictureBoxFocusedDelegate(MiFormsComponent xComponent);

    public delegate void ActiveFormChangedEventHandler(object sender, ActiveFormChangedEventArgs e);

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

  internal sealed class RecoCert
  {
    public RecoCert()
    {
    }

    private static readonly sbyte[] BYTES = new sbyte[]
{
	/* <RECOGNIZER_CERTIFICATE_BYTES> */
};

    public static sbyte[] Bytes
    {
      get
      {
        return BYTES;
      }
    }
  }
} // namespace TalroVel.MiForms
