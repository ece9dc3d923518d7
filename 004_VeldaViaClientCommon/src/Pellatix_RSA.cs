/*
 * Encrypts and decrypts strings, byte arrays and files with RSA using OAEP padding, and creates
 * key pairs that are saved through file dialogs. The key-path methods read a key file, cut a
 * leading header from the key text, parse the key size out of that header and pass the size and
 * remaining XML to the matching method that takes them directly. Only EncryptString and
 * DecryptString split data into blocks; the byte and file methods make a single RSA call, so their
 * input is bounded by the key size. SaveKey writes the bit strength and the key XML behind literal
 * text, in the form the key-path readers take apart.
 */
namespace VeldaVia.Client.Common
{
  using eTx3cVImML9DIa6P9h;
  using System;
  using System.IO;
  using System.Runtime.CompilerServices;
  using System.Security.Cryptography;
  using System.Text;
  using System.Windows.Forms;

  public class Pellatix_RSA
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Pellatix_RSA()
    {
      eubSsbdK97gmqXthiQ.eUc9bjVI2hakELayvm.sIPFopLzJJlbk();
    }

    /// <summary>
    /// Returns null, without an error, when no file exists at the key path; otherwise it returns
    /// the Base64 text built by EncryptString.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string Encrypt(string p_inputString, string p_strKeyPath)
    {
      string oToEncrypt1 = (string) null;
      string str = (string) null;
      if (File.Exists(p_strKeyPath))
      {
        StreamReader streamReader = new StreamReader(p_strKeyPath, true);
        oToEncrypt1 = streamReader.ReadToEnd();
        streamReader.Close();
      }
      if (oToEncrypt1 != null)
      {
        // The header runs from the start of the key text to 14 characters past the start of the
        // marker; if the marker is absent, IndexOf gives -1 and the header becomes the first 13
        // characters. Replace then removes every occurrence of that header text, leaving the XML.
        string outToEncrypt2 = oToEncrypt1.Substring(0, oToEncrypt1.IndexOf(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21230)) + 14);
        oToEncrypt1 = oToEncrypt1.Replace(outToEncrypt2, "");
        // The parse sits outside the try, so a non-numeric header throws a FormatException as it
        // is instead of the wrapped exception below.
        int dwKeySize = Convert.ToInt32(outToEncrypt2.Replace(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21262), "").Replace(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21292), ""));
        try
        {
          str = this.EncryptString(p_inputString, dwKeySize, oToEncrypt1);
        }
        catch (Exception ex)
        {
          // Callers get a plain Exception whose message is a fixed prefix followed by the original
          // message.
          throw new Exception(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21324) + ex.Message);
        }
      }
      return str;
    }

    /// <summary>
    /// Uses the same header parsing as the string overload but encrypts the bytes as one RSA block;
    /// it returns null when the key file is missing.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] Encrypt(byte[] p_inputBytes, string p_strKeyPath)
    {
      string keyText = (string) null;
      byte[] numArray = (byte[]) null;
      if (File.Exists(p_strKeyPath))
      {
        StreamReader streamReader = new StreamReader(p_strKeyPath, true);
        keyText = streamReader.ReadToEnd();
        streamReader.Close();
      }
      if (keyText != null)
      {
        string outToEncrypt = keyText.Substring(0, keyText.IndexOf(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21340)) + 14);
        int dwKeySize = Convert.ToInt32(outToEncrypt.Replace(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21372), "").Replace(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21402), ""));
        try
        {
          numArray = this.EncryptBytes(p_inputBytes, dwKeySize, keyText.Replace(outToEncrypt, ""));
        }
        catch (Exception ex)
        {
          throw new Exception(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21434) + ex.Message);
        }
      }
      return numArray;
    }

    /// <summary>
    /// Reads the data file inside the try, so a missing or unreadable data file surfaces as the
    /// wrapped exception, while a missing key file still yields null.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] EncryptFile(string filePath, string p_strKeyPath)
    {
      string keyText = (string) null;
      byte[] numArray = (byte[]) null;
      if (File.Exists(p_strKeyPath))
      {
        StreamReader streamReader = new StreamReader(p_strKeyPath, true);
        keyText = streamReader.ReadToEnd();
        streamReader.Close();
      }
      if (keyText != null)
      {
        string s = keyText.Substring(0, keyText.IndexOf(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21450)) + 14);
        int dwKeySize = Convert.ToInt32(s.Replace(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21482), "").Replace(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21512), ""));
        keyText = keyText.Replace(s, "");
        try
        {
          Stream inStream = new FileStream(filePath, FileMode.Open);
          byte[] numArray1 = new byte[(int) inStream.Length];
          inStream.Read(numArray1, 0, numArray1.Length);
          inStream.Close();
          numArray = this.EncryptBytes(numArray1, dwKeySize, keyText);
        }
        catch (Exception ex)
        {
          throw new Exception(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21544) + ex.Message);
        }
      }
      return numArray;
    }

    /// <summary>
    /// Encrypts the first path's contents and writes the ciphertext to the second path, creating or
    /// overwriting it; it returns the same bytes it wrote.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] EncryptFile(string enFilePath, string deFilePath, string p_strKeyPath)
    {
      string keyText = (string) null;
      byte[] numArray = (byte[]) null;
      if (File.Exists(p_strKeyPath))
      {
        StreamReader streamReader = new StreamReader(p_strKeyPath, true);
        keyText = streamReader.ReadToEnd();
        streamReader.Close();
      }
      if (keyText != null)
      {
        string s = keyText.Substring(0, keyText.IndexOf(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21560)) + 14);
        int dwKeySize = Convert.ToInt32(s.Replace(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21592), "").Replace(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21622), ""));
        keyText = keyText.Replace(s, "");
        try
        {
          Stream inStream = new FileStream(enFilePath, FileMode.Open);
          byte[] numArray1 = new byte[(int) inStream.Length];
          inStream.Read(numArray1, 0, numArray1.Length);
          inStream.Close();
          numArray = this.EncryptBytes(numArray1, dwKeySize, keyText);
          Stream outStream = new FileStream(deFilePath, FileMode.Create);
          outStream.Write(numArray, 0, numArray.Length);
          outStream.Flush();
          outStream.Close();
        }
        catch (Exception ex)
        {
          throw new Exception(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21654) + ex.Message);
        }
      }
      return numArray;
    }

    /// <summary>
    /// Expects text produced by Encrypt(string) with the matching private key and the same key
    /// size, since DecryptString splits the input into blocks by that size.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string Decrypt(string p_inputString, string p_strKeyPath)
    {
      string oToDecrypt1 = (string) null;
      string str = (string) null;
      if (File.Exists(p_strKeyPath))
      {
        StreamReader streamReader = new StreamReader(p_strKeyPath, true);
        oToDecrypt1 = streamReader.ReadToEnd();
        streamReader.Close();
      }
      if (oToDecrypt1 != null)
      {
        string outToDecrypt = oToDecrypt1.Substring(0, oToDecrypt1.IndexOf(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21670)) + 14);
        oToDecrypt1 = oToDecrypt1.Replace(outToDecrypt, "");
        int dwKeySize = Convert.ToInt32(outToDecrypt.Replace(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21702), "").Replace(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21732), ""));
        try
        {
          str = this.DecryptString(p_inputString, dwKeySize, oToDecrypt1);
        }
        catch (Exception ex)
        {
          throw new Exception(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21764) + ex.Message);
        }
      }
      return str;
    }

    /// <summary>
    /// Decrypts a single RSA block produced by the byte overload of Encrypt; it returns null when
    /// the key file is missing.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] Decrypt(byte[] p_inputBytes, string p_strKeyPath)
    {
      string keyText = (string) null;
      byte[] numArray = (byte[]) null;
      if (File.Exists(p_strKeyPath))
      {
        StreamReader streamReader = new StreamReader(p_strKeyPath, true);
        keyText = streamReader.ReadToEnd();
        streamReader.Close();
      }
      if (keyText != null)
      {
        string outToDecrypt = keyText.Substring(0, keyText.IndexOf(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21780)) + 14);
        int dwKeySize = Convert.ToInt32(outToDecrypt.Replace(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21812), "").Replace(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21842), ""));
        try
        {
          numArray = this.DecryptBytes(p_inputBytes, dwKeySize, keyText.Replace(outToDecrypt, ""));
        }
        catch (Exception ex)
        {
          throw new Exception(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21874) + ex.Message);
        }
      }
      return numArray;
    }

    /// <summary>
    /// Reads the encrypted file whole and decrypts it as one block, without writing anything back.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] DecryptFile(string filePath, string p_strKeyPath)
    {
      string keyText = (string) null;
      byte[] numArray = (byte[]) null;
      if (File.Exists(p_strKeyPath))
      {
        StreamReader streamReader = new StreamReader(p_strKeyPath, true);
        keyText = streamReader.ReadToEnd();
        streamReader.Close();
      }
      if (keyText != null)
      {
        string s = keyText.Substring(0, keyText.IndexOf(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21890)) + 14);
        int dwKeySize = Convert.ToInt32(s.Replace(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21922), "").Replace(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21952), ""));
        keyText = keyText.Replace(s, "");
        try
        {
          Stream inStream = new FileStream(filePath, FileMode.Open);
          byte[] numArray1 = new byte[(int) inStream.Length];
          inStream.Read(numArray1, 0, numArray1.Length);
          inStream.Close();
          numArray = this.DecryptBytes(numArray1, dwKeySize, keyText);
        }
        catch (Exception ex)
        {
          throw new Exception(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(21984) + ex.Message);
        }
      }
      return numArray;
    }

    /// <summary>
    /// Reads the first path, decrypts it as one block and writes the plaintext to the second path,
    /// replacing any existing file.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] DecryptFile(string enFilePath, string deFilePath, string p_strKeyPath)
    {
      string keyText = (string) null;
      byte[] numArray = (byte[]) null;
      if (File.Exists(p_strKeyPath))
      {
        StreamReader streamReader = new StreamReader(p_strKeyPath, true);
        keyText = streamReader.ReadToEnd();
        streamReader.Close();
      }
      if (keyText != null)
      {
        string s = keyText.Substring(0, keyText.IndexOf(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(22000)) + 14);
        int dwKeySize = Convert.ToInt32(s.Replace(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(22032), "").Replace(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(22062), ""));
        keyText = keyText.Replace(s, "");
        try
        {
          Stream inStream = new FileStream(enFilePath, FileMode.Open);
          byte[] numArray1 = new byte[(int) inStream.Length];
          inStream.Read(numArray1, 0, numArray1.Length);
          inStream.Close();
          numArray = this.DecryptBytes(numArray1, dwKeySize, keyText);
          Stream outStream = new FileStream(deFilePath, FileMode.Create);
          outStream.Write(numArray, 0, numArray.Length);
          outStream.Flush();
          outStream.Close();
        }
        catch (Exception ex)
        {
          throw new Exception(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(22094) + ex.Message);
        }
      }
      return numArray;
    }

    /// <summary>
    /// Example with a 1024-bit key and a 50-character string: the 128-byte modulus leaves 86 bytes
    /// per chunk, UTF-32 gives 200 bytes, 200 / 86 = 2, so the loop runs for indexes 0 to 2 with
    /// chunks of 86, 86 and 28 bytes. Each chunk becomes 128 bytes of ciphertext and 172 Base64
    /// characters, so the output is 516 characters.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string EncryptString(string p_inputString, int p_dwKeySize, string p_xmlString)
    {
      RSACryptoServiceProvider cryptoServiceProvider = new RSACryptoServiceProvider(p_dwKeySize);
      cryptoServiceProvider.FromXmlString(p_xmlString);
      int num = p_dwKeySize / 8;
      byte[] bytes = Encoding.UTF32.GetBytes(p_inputString);
      // 42 bytes is the OAEP overhead with SHA-1 (two 20-byte hashes plus 2), which is the padding
      // chosen by passing true to Encrypt.
      int count = num - 42;
      int length = bytes.Length;
      int num1 = length / count;
      StringBuilder stringBuilder = new StringBuilder();
      // The <= bound adds the final partial chunk; when the byte count is an exact multiple of the
      // chunk size, the last pass encrypts a zero-length chunk.
      for (int index = 0; index <= num1; ++index)
      {
        byte[] numArray = new byte[length - count * index > count ? count : length - count * index];
        Buffer.BlockCopy((Array) bytes, count * index, (Array) numArray, 0, numArray.Length);
        byte[] inArray = cryptoServiceProvider.Encrypt(numArray, true);
        // The ciphertext byte order is reversed before Base64 encoding, and DecryptString reverses
        // it back, so the two steps have to change together.
        Array.Reverse((Array) inArray);
        stringBuilder.Append(Convert.ToBase64String(inArray));
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Encrypts in one call, so the input can be at most the key size in bytes minus 42.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] EncryptBytes(byte[] p_inputBytes, int p_dwKeySize, string p_xmlString)
    {
      RSACryptoServiceProvider cryptoServiceProvider = new RSACryptoServiceProvider(p_dwKeySize);
      cryptoServiceProvider.FromXmlString(p_xmlString);
      return cryptoServiceProvider.Encrypt(p_inputBytes, true);
    }

    /// <summary>
    /// Reads the whole file into a buffer sized by its length and encrypts it as one block; the
    /// file therefore has to fit within that same size limit.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] EncryptFile(string enFilePath, int p_dwKeySize, string p_xmlString)
    {
      Stream inStream = new FileStream(enFilePath, FileMode.Open);
      byte[] numArray = new byte[(int) inStream.Length];
      inStream.Read(numArray, 0, numArray.Length);
      inStream.Close();
      RSACryptoServiceProvider cryptoServiceProvider = new RSACryptoServiceProvider(p_dwKeySize);
      cryptoServiceProvider.FromXmlString(p_xmlString);
      return cryptoServiceProvider.Encrypt(numArray, true);
    }

    /// <summary>
    /// Same as the three-argument overload, then writes the ciphertext to the second path with
    /// FileMode.Create, which overwrites it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] EncryptFile(
      string enFilePath,
      string deFilePath,
      int p_dwKeySize,
      string p_xmlString)
    {
      Stream inStream = new FileStream(enFilePath, FileMode.Open);
      byte[] numArray = new byte[(int) inStream.Length];
      inStream.Read(numArray, 0, numArray.Length);
      inStream.Close();
      RSACryptoServiceProvider cryptoServiceProvider = new RSACryptoServiceProvider(p_dwKeySize);
      cryptoServiceProvider.FromXmlString(p_xmlString);
      byte[] inArray = cryptoServiceProvider.Encrypt(numArray, true);
      Stream outStream = new FileStream(deFilePath, FileMode.Create);
      outStream.Write(inArray, 0, inArray.Length);
      outStream.Flush();
      outStream.Close();
      return inArray;
    }

    /// <summary>
    /// Splits the input into fixed-length Base64 blocks, decrypts each one and joins the plaintext
    /// bytes before decoding them as UTF-32.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string DecryptString(string inputString, int dwKeySize, string xmlString)
    {
      RSACryptoServiceProvider cryptoServiceProvider = new RSACryptoServiceProvider(dwKeySize);
      cryptoServiceProvider.FromXmlString(xmlString);
      // Block length is the Base64 length of one ciphertext block: a 1024-bit key gives 128 bytes,
      // 128 % 3 = 2, so 42 * 4 + 4 = 172; a 2048-bit key gives 256 % 3 = 1, so 85 * 4 + 4 = 344.
      int length = dwKeySize / 8 % 3 != 0 ? dwKeySize / 8 / 3 * 4 + 4 : dwKeySize / 8 / 3 * 4;
      // Integer division drops any trailing characters that do not fill a whole block, so they are
      // never decrypted.
      int num = inputString.Length / length;
      System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
      for (int index = 0; index < num; ++index)
      {
        byte[] inArray = Convert.FromBase64String(inputString.Substring(length * index, length));
        Array.Reverse((Array) inArray);
        arrayList.AddRange((System.Collections.ICollection) cryptoServiceProvider.Decrypt(inArray, true));
      }
      // The collected bytes are turned back into an array, cast to byte[] and decoded as UTF-32,
      // the encoding EncryptString used.
      return Encoding.UTF32.GetString(arrayList.ToArray(Type.GetType(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(22110))) as byte[]);
    }

    /// <summary>
    /// Decrypts one OAEP block with a key whose XML must include the private parameters.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] DecryptBytes(byte[] inputBytes, int dwKeySize, string xmlString)
    {
      RSACryptoServiceProvider cryptoServiceProvider = new RSACryptoServiceProvider(dwKeySize);
      cryptoServiceProvider.FromXmlString(xmlString);
      return cryptoServiceProvider.Decrypt(inputBytes, true);
    }

    /// <summary>
    /// Reads the file whole and decrypts it in a single call, so it accepts only one ciphertext
    /// block.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] DecryptFile(string filePath, int dwKeySize, string xmlString)
    {
      Stream inStream = new FileStream(filePath, FileMode.Open);
      byte[] numArray = new byte[(int) inStream.Length];
      inStream.Read(numArray, 0, numArray.Length);
      inStream.Close();
      RSACryptoServiceProvider cryptoServiceProvider = new RSACryptoServiceProvider(dwKeySize);
      cryptoServiceProvider.FromXmlString(xmlString);
      return cryptoServiceProvider.Decrypt(numArray, true);
    }

    /// <summary>
    /// Reads the first path, decrypts it and writes the plaintext to the second path, creating or
    /// overwriting that file.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] DecryptFile(
      string deFilePath,
      string enFilePath,
      int dwKeySize,
      string xmlString)
    {
      Stream inStream = new FileStream(deFilePath, FileMode.Open);
      byte[] numArray = new byte[(int) inStream.Length];
      inStream.Read(numArray, 0, numArray.Length);
      inStream.Close();
      RSACryptoServiceProvider cryptoServiceProvider = new RSACryptoServiceProvider(dwKeySize);
      cryptoServiceProvider.FromXmlString(xmlString);
      byte[] inArray = cryptoServiceProvider.Decrypt(numArray, true);
      Stream outStream = new FileStream(enFilePath, FileMode.Create);
      outStream.Write(inArray, 0, inArray.Length);
      outStream.Flush();
      outStream.Close();
      return inArray;
    }

    /// <summary>
    /// Creates a new key pair of the given bit strength. The first file text carries the full
    /// private XML from ToXmlString(true); the second carries only the public XML from
    /// ToXmlString(false), each behind literal text and the bit strength.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SaveKey(int p_currentBitStrength)
    {
      RSACryptoServiceProvider cryptoServiceProvider = new RSACryptoServiceProvider(p_currentBitStrength);
      string str1 = etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(22136) + p_currentBitStrength.ToString() + etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(22166) + cryptoServiceProvider.ToXmlString(true);
      string str2 = etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(22198) + p_currentBitStrength.ToString() + etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(22228) + cryptoServiceProvider.ToXmlString(false);
      // If the private-key save is cancelled or fails, the method returns without offering the
      // public key at all.
      if (!this.saveFile(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(22260), etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(22318), str1))
        return;
      // The public-key dialog is shown again until a save succeeds, so cancelling it reopens it.
      while (!this.saveFile(etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(22452), etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(22492), str2))
      {
      }
    }

    /// <summary>
    /// Returns true only after the chosen file has been written; cancelling the dialog or any write
    /// exception returns false.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool saveFile(string p_title, string p_filterString, string p_outputString)
    {
      SaveFileDialog saveFileDialog = new SaveFileDialog();
      saveFileDialog.Title = p_title;
      saveFileDialog.Filter = p_filterString;
      // Clearing the file name opens the dialog without a suggested name.
      saveFileDialog.FileName = "";
      if (saveFileDialog.ShowDialog() != DialogResult.OK)
        return false;
      try
      {
        // With append set to false, an existing file is replaced; a null output string leaves an
        // empty file.
        StreamWriter streamWriter = new StreamWriter(saveFileDialog.FileName, false);
        if (p_outputString != null)
          streamWriter.Write(p_outputString);
        streamWriter.Close();
        return true;
      }
      catch (Exception ex)
      {
        // The error is only written to the console, so callers see nothing but the false result.
        Console.WriteLine(ex.Message);
        return false;
      }
    }
  }
}
