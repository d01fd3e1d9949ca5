/*
 * Writes files into one zip archive in three steps: CreateZipFileWithName opens it, AddToZipFile
 * appends entries and CloseZipFile finishes it. Each instance holds one archive stream, so a new
 * CreateZipFileWithName call replaces it.
 */
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace evlaLio.Common
{
    public class ZipArchiveImpl : IZipArchive
    {
        private ZipOutputStream _zipArchiveStream;

        public void CreateZipFileWithName(string zipFileName)
        {
            FileStream fileStream = File.Create(zipFileName);
            // IsStreamOwner makes closing the zip stream also close the file; compression level 3
            // favors speed over size.
            _zipArchiveStream = new ZipOutputStream(fileStream) {IsStreamOwner = true};
            _zipArchiveStream.SetLevel(3);
        }

        public void AddToZipFile(string file)
        {
            var pathToFolder = Path.GetDirectoryName(file);
            AddToZipFile(file, pathToFolder);
        }

        public void AddToZipFile(string file, string folderName)
        {
            // Entries are named by the file name only, so no directory structure is kept inside
            // the archive.
            var filename = ZipEntry.CleanName(Path.GetFileName(file));
            var fileInfo = new FileInfo(file);
            var entry = new ZipEntry(filename) {DateTime = fileInfo.LastWriteTime};

            try
            {
                _zipArchiveStream.PutNextEntry(entry);
            }
            catch (Exception)
            {
                // Sets SharpZipLib's process-wide code page to 437 and retries; the setting stays
                // in force for later entries and archives.
                ZipStrings.CodePage = 437;
                _zipArchiveStream.PutNextEntry(entry);
            }

            var buffer = new byte[4096];
            // FileShare.ReadWrite lets the copy read a file that another writer still holds open.
            using (FileStream streamReader = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                StreamUtils.Copy(streamReader, _zipArchiveStream, buffer);
            }

            // Called after the copy so the entry is finished before the next one starts.
            _zipArchiveStream.CloseEntry();
        }

        public void CloseZipFile()
        {
            _zipArchiveStream.Close();
        }
    }
}
