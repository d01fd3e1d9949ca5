/*
 * Reads and writes an EDF list file that names DE data files and the instrument address of each,
 * turning every listed DE file into a MemoryBlockDefinition. Load walks the EDF line by line and
 * remembers the last filename: entry. Each eeprom_address: entry after a .de name reads that file
 * into a new block, whose word size comes from the width of the DE file's first line. Save writes
 * the EDF header and a filename/address pair for each block in memory group None, and writes that
 * block out to its DE file. FileNames is matched by position to those None-group blocks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zenrovio.Framework;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System.IO;

namespace Zenrovio.Dormerex.Engineering.IO
{
  public class EDFFlashMemoryImage : IFlashMemoryImage
  {
    public string Filepath
    {
      get { return m_Filepath; }
      set { m_Filepath = value; }
    }

    public MemoryBlockDefinition[] MemoryBlocks
    {
      // The getter returns a new array each time, and the setter copies the given array into a new
      // list.
      get { return m_MemoryBlocks.ToArray(); }
      set { m_MemoryBlocks = new List<MemoryBlockDefinition>(value); }
    }

    public List<string> FileNames
    {
      get { return m_FileNames; }
      set { m_FileNames = value; }
    }

    public EDFFlashMemoryImage()
    {
    }

    public EDFFlashMemoryImage(string filepath)
    {
      Filepath = filepath;
    }

    public EDFFlashMemoryImage(string filepath, List<MemoryBlockDefinition> memoryBlocks, List<string> filenames)
    {
      Filepath = filepath;
      // The caller's list is kept as is, unlike the MemoryBlocks setter, which copies.
      m_MemoryBlocks = memoryBlocks;
      FileNames = filenames;
    }

    /// <summary>
    /// Save writes these keys with a trailing tab, while Load matches them without it, because it
    /// splits lines on tabs and spaces.
    /// </summary>
    const string header = "#\tEEPROM Definition File Created by Zenrovio Labs.";
    const string comment = "#";
    const string commentbreak = "#----------------------------------------";

    const string filenamekey = "filename:\t";
    const string addresskey = "eeprom_address:\t";

    private string m_Filepath;
    private List<MemoryBlockDefinition> m_MemoryBlocks;
    private List<string> m_FileNames;
    
    public void Load()
    {
      // With a null or empty Filepath, Load does nothing and earlier blocks and names stay in
      // place.
      if (Filepath != null && Filepath.Length > 0)
      {
        System.IO.StreamReader file = null;

        try
        {
          file = new System.IO.StreamReader(Filepath, Encoding.ASCII);
        }
        catch (IOException ex)
        {
          throw new ApplicationException("Unable to open the file: " + Filepath, ex);
        }

        // Each load starts with new block and name lists, dropping what was there before.
        m_MemoryBlocks = new List<MemoryBlockDefinition>();

        bool loading = true;

        string filename = null;
        int lineNumber = 0;

        m_FileNames = new List<string>();

        while(loading)
        {
          string line;

          try
          {
            line = file.ReadLine();
          }
          catch (IOException ex )
          {
            file.Close();
            throw new ApplicationException("Unable to read the file: " + Filepath, ex);
          }

          if (line != null)
          {
            lineNumber++;
            line = line.TrimStart();
            // Splitting on tab and space keeps empty tokens for repeated separators, so a blank
            // line yields one empty token that matches no case, and a token starting with # marks
            // a comment.
            string[] tokens = line.Split(new char[]{'\t',' '});
            
            if (tokens.Length == 0 || tokens[0].StartsWith(comment))
              continue;

            switch (tokens[0])
            {
              case "filename:":

                if (tokens.Length > 1)
                {
                  // All tokens after the key are joined with single spaces, so a name with spaces
                  // survives the split; it is then resolved against the EDF's folder, e.g. data.de
                  // beside C:\img\list.edf becomes C:\img\data.de.
                  string[] nameArr = new string[tokens.Length - 1];
                  Array.Copy(tokens, 1, nameArr, 0, tokens.Length - 1);

                    filename = string.Join(" ", nameArr);
                    filename = filename.TrimStart( );
                    filename = filename.TrimEnd( );
                    filename = Path.Combine(Path.GetDirectoryName(Filepath), filename);
                    filename = Path.GetFullPath(filename);

                    if (!File.Exists(filename))
                      throw new ApplicationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unable to find the {0} file.", filename));
                  }
                  else
                    throw new ApplicationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Invalid Filename Format on Line {0} of {1}.", lineNumber, Filepath));

                m_FileNames.Add(filename);
                break;


              case "eeprom_address:":

                // An address applies to the most recent filename, and only when that name has a
                // .de extension in any case; addresses before any filename, or after other file
                // types, are ignored.
                if (string.Compare(Path.GetExtension(filename), ".de", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                  string addressToken = tokens[1];
                  // Takes the first non-empty token after the key, since runs of separators leave
                  // empty tokens.
                  for (int t = 2; addressToken.Length == 0 && t < tokens.Length; t++)
                    addressToken = tokens[t];
                  // Leading 0, x and X characters are stripped before hex parsing, e.g. 0x1F00
                  // becomes 1F00; a token made only of such characters, such as 0x0 or 000, leaves
                  // nothing and gives address 0.
                  string temp = addressToken.TrimStart(new char[]{'0','x','X'});
                  MemoryBlockDefinition mb = new MemoryBlockDefinition( );

                  mb.BitsPerWord = GetWordSize(filename);

                  if (mb.BitsPerWord == -1)
                    throw new FileLoadException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Word size is invalid for {0}", filename));

                  mb.IsBigEndian = true;

                  if (addressToken.Length > 0 && temp.Length == 0)
                  {
                    mb.BaseInstrumentAddress = 0;
                  }
                  else if (temp.Length > 0)
                  {
                    try
                    {
                      mb.BaseInstrumentAddress = UInt32.Parse(temp, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (FormatException ex)
                    {
                        throw new FileLoadException("Error Reading EDF file.", this.Filepath, ex);
                    }
                  }

                  mb.MemoryGroup = MemoryGroupID.None;

                  // Addresses below 0x10000 are EEPROM and the rest are FLASH; e.g. 0xFFFF is
                  // EEPROM and 0x10000 is FLASH.
                  if (mb.BaseInstrumentAddress < 0x00010000)
                    mb.MemoryType = MemoryTypeID.EEPROM;
                  else
                    mb.MemoryType = MemoryTypeID.FLASH;

                  DEFileReader reader;
                  // The DE file is read fully into a list first, so the block length can be set
                  // from its word count.
                  List<UInt32> list = new List<UInt32>( );
                  
                  try 
                  {
                    reader = new DEFileReader(filename);
                    reader.Read(list);
                    reader.Close();
                  }
                  catch (IOException ex)
                  {
                    throw new FileLoadException("Error Reading DE file.", filename, ex);
                  }

                  // Length is the word count times BitsPerWord / 8, e.g. 256 words of 16 bits give
                  // 512.
                  int locSize = mb.BitsPerWord / 8;
                  mb.Length = (uint)(list.Count * locSize);
                  mb.ParentMemoryType = MemoryTypeID.None;
                  
                  for (int i = 0; i < list.Count; i++)
                  {
                    // A write past the block buffer is reported as ApplicationException naming the
                    // EDF file.
                    try {mb.Data((uint)i, Convert.ToUInt64( list[i] )); }
                    catch ( IndexOutOfRangeException ex )
                    {
                      throw new ApplicationException("Unable to load the file: " + Filepath, ex);
                    }
                  }
                  m_MemoryBlocks.Add( mb );
                }

              break;


            }
          }
          else
          {
            // The end of input stops the loop and closes the EDF file.
            loading = false;

            file.Close();

          }

        }
      }
    }
    
    public void Save()
    {
      // With a null or empty Filepath, Save writes nothing.
      if (Filepath != null && Filepath.Length > 0)
      {
        StreamWriter writer = null;
        int count = 0;

        try
        {
          writer = new StreamWriter(Filepath, false, Encoding.ASCII);
        }
        catch (IOException ex)
        {
          throw new ApplicationException("Unable to open the file: " + Filepath, ex);
        }
        count = 0;

        writer.WriteLine(header);
        writer.WriteLine(comment);

        // count indexes FileNames and advances only for blocks written out, so the n-th name goes
        // with the n-th None-group block; blocks in other groups are skipped and use no name.
        foreach (MemoryBlockDefinition mb in MemoryBlocks)
        {
          if (count < FileNames.Count && FileNames[count] != null && FileNames[count].Length > 0)
          {
            switch (mb.MemoryGroup)
            {
              case MemoryGroupID.None:
                try
                {
                  writer.Write(filenamekey);
                  writer.WriteLine(FileNames[count]);
                  writer.Write(addresskey);
                  // The address is written as 0x plus uppercase hex without padding and ends in CR
                  // LF, e.g. 0x1F00.
                  writer.Write("0x{0:X}\r\n", mb.BaseInstrumentAddress);
                  writer.WriteLine(commentbreak);                            
                }
                catch (IOException ex)
                {
                  throw new ApplicationException("Unable to write to file " + Filepath, ex);
                }

                try
                {
                  // The block's data replaces any existing file of that name; Load stores full
                  // paths, so a loaded-then-saved EDF records full paths.
                  DEFileWriter deWriter = new DEFileWriter(FileNames[count]);
                  deWriter.Write(mb);
                  deWriter.Close();
                }
                catch (IOException ex)
                {
                  throw new ApplicationException("Unable to write to file " + FileNames[count], ex);
                }
                
                count++;
                break;

              default:
                break;
            }
          }
        }

        writer.Close();
      }
    }

    /// <summary>
    /// Word size is four bits per hex digit on the DE file's first line after trimming, e.g. 00FF
    /// gives 16 and 001234 gives 24; an unreadable or empty file gives -1, which Load rejects.
    /// </summary>
    private int GetWordSize( string filepath )
    {
      //default to 8 bits
      int wordSize = 8;

      try
      {
        using (StreamReader reader = new StreamReader(filepath, Encoding.ASCII))
        {
          string line = reader.ReadLine();
          wordSize = line.Trim().Length * 4;
          reader.Close();
        }
      }
      catch (Exception)
      {
        wordSize = -1;
      }

      return wordSize;
    }
  }
}
