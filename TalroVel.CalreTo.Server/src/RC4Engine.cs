/*
 * Stream cipher over a 255-entry state box. Setting EncryptionKey rebuilds the box, Encrypt turns
 * ClearText into CryptedText, and Decrypt runs the same keystream back. The key must be set before
 * either call, and both read and write the text properties, so one instance holds one operation's
 * state at a time.
 */
using System;

namespace TalroVel.CalreTo.DataReplication
{
  public class RC4Engine
  {
    private string m_sEncryptionKey = "";
    private string m_sEncryptionKeyAscii = "";
    public static long m_nBoxLen = 255;
    /// <summary>
    /// Encrypt works on a copy, so each call starts from this state and the same key always gives
    /// the same keystream.
    /// </summary>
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
          // Characters outside ASCII become '?' in this copy, and the mixing loop reads that copy.
          byte[] myASCIIEncoded = System.Text.Encoding.Convert(unicode, ascii, InputBytes);
          char[] asciiChars = new char[ascii.GetCharCount(myASCIIEncoded, 0, myASCIIEncoded.Length)];
          ascii.GetChars(myASCIIEncoded, 0, myASCIIEncoded.Length, asciiChars, 0);
          m_sEncryptionKeyAscii = new string(asciiChars);

          long keylen = m_sEncryptionKey.Length;

          for (long i = 0; i < m_nBoxLen; i++)
          {
            m_nBox[i] = (byte)i;
          }
          // With key "ab", i = 0 gives a = (0 + 0 + 97) % 255 = 97 and swaps entries 0 and 97.
          // Then i = 1 gives a = (97 + 1 + 98) % 255 = 196.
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
        // Code page 1252 is single-byte both ways, so the crypted string has one character per
        // clear byte.
        System.Text.Encoding enc = System.Text.Encoding.GetEncoding(1252);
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
        // Applying the same keystream again undoes the XOR, so decrypting means encrypting the
        // crypted text once more. On success both text properties hold the result. On failure
        // ClearText holds the crypted input and CryptedText is empty.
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
}
