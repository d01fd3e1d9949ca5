using System;

namespace evlaLio.Common
{
   /// <summary>
   /// Builds a zip file: create it by name, add files, optionally into a folder, then close it.
   /// </summary>
   public interface IZipArchive
   {
      void CreateZipFileWithName (String zipFileName);
      void AddToZipFile(String file);
      void AddToZipFile (String file, String folderName);
      void CloseZipFile();
   }
}
