#region

using System;
using System.IO;
using System.Xml;

#endregion

namespace Zenrovio.Dormerex
{
	/// <summary>
	/// XmlDocument2
	/// An XmlDocument that merges in the contents of files referenced by Import elements.
	/// </summary>
    public class XmlDocument2 : XmlDocument
    {
		/// <summary>
		/// XmlDocument2 Constructor
		/// </summary>
        public XmlDocument2() : base()
        {
            // Turns off fetching of DTDs and external entities for documents loaded through
            // Load(string).
            XmlResolver = null;
        }

		/// <summary>
		/// Loads the specified reader.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <param name="filename">The filename.</param>
        public void Load(XmlReader reader, string filename)
        {
            // Imports are worked out after the whole base document is parsed, because they are
            // found by searching the loaded tree.
            base.Load(reader);
            // The file name decides where relative Import paths are resolved; a reader on its own
            // carries no location.
            LoadImports(filename);
        }

        /// <summary>
        /// Loads the XML document from the specified file.
        /// </summary>
        /// <param name="filename">
        /// The URL for the file containing the XML document to load. The URL can be either a local file or an HTTP URL (a Web address).
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Xml.XmlDocument"/> class exposes the
        /// <see cref="Load"/> method. The parameter <paramref name="filename">URL</paramref>
        /// for this method can be a local file or an HTTP URL (a Web address).
        /// If the parameter specifies an invalid file, the method throws an exception.
        /// <para>
        /// 	<see cref="Load"/> preserves significant white space.
        /// 	For information on ways to preserve or discard white space,
        /// see <see cref="XmlNode.InnerText"/>, <see cref="XmlNode.Normalize"/>,
        /// and <see cref="PreserveWhitespace"/>.
        /// </para><para>
        /// If you need to specify such things as the
        /// <see cref="XmlNodeChangedEventHandler">XmlNodeChanged</see> event handler or more
        /// detailed control over the parser, use <see cref="XmlTextReader"/> to create an
        /// <see cref="XmlReader"/>, and call <see cref="Load"/> with the reader.
        /// </para>
        /// </returns>
        public override void Load(string filename)
        {
            base.Load(filename);
            LoadImports(filename);
        }
        #region Private Methods


        /// <summary>
        /// Get a list of FileInfo objects that match the name given.  This method handles wild card resolution in the filename.
        /// </summary>
        /// <param name="importFilename"></param>
        /// <returns>An array of FileInfo objects that match the desired file name.  Returns an empty array if no files match the given filename.</returns>
        private static FileInfo[] GetFileInfoList(String importFilename)
        {
            var directoryPath = Path.GetDirectoryName(importFilename);
            FileInfo[] infoList = null;
            String searchFileName = Path.GetFileName(importFilename);
            // A star in the folder part starts a recursive search, from the parent of the folder
            // before the first star.
            if (directoryPath.Contains("*"))
            {
                int firstPathAsterisk = directoryPath.IndexOf("*");
                String searchRootDir = directoryPath.Substring(0, firstPathAsterisk);
                infoList = (new DirectoryInfo(searchRootDir)).Parent.GetFiles(searchFileName, SearchOption.AllDirectories);
            }
            else
            {
                // No star means only this folder is searched; the name part may still hold
                // wildcards for GetFiles.
                infoList = (new DirectoryInfo(directoryPath)).GetFiles(searchFileName, SearchOption.TopDirectoryOnly);
            }
            return infoList;
        }


        /// <summary>
        /// ImportFile imports files into the document by specifying the file name where the Import statement lives, the import element
        /// </summary>
        /// <param name="targetPath">Directory against which the imported file name is resolved</param>
        /// <param name="importElement">Import Element to all pull children from</param>
        /// <param name="parentElement"></param>
        private void ImportFile(string targetPath,  XmlElement importElement, XmlElement parentElement)
        {
            string importFilename = importElement.GetAttribute("file");
            importFilename = Path.Combine(targetPath, importFilename);

            foreach (FileInfo fileInfo in GetFileInfoList(importFilename))
            {
                // GetFiles returns only existing files; the check guards against a file deleted
                // after the search.
                if (fileInfo.Exists)
                {
                    var importDoc = new XmlDocument2();
                    // The imported file is loaded as an XmlDocument2 too, so its own Imports are
                    // expanded first. Files that import each other recurse without end.
                    importDoc.Load(fileInfo.FullName);

                    if (importDoc.DocumentElement.ChildNodes.Count > 0)
                    {
                        foreach (XmlNode node in importDoc.DocumentElement.ChildNodes)
                        {
                            // Nodes from the other document have to be imported into this one
                            // before they can be inserted.
                            XmlNode importNode = ImportNode(node, true);
                            // Inserted before the Import element, so the imported children keep
                            // their file order; the Import element itself stays in place.
                            parentElement.InsertBefore(importNode, importElement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads imported files pointed to by Import elements inside the XML file.
        /// </summary>
        /// <param name="filename"></param>
        private void LoadImports(string filename)
        {
            // The list is built before any insertion, so Import elements brought in from other
            // files are not processed again.
            XmlNodeList importList = DocumentElement.SelectNodes("//Import");
            if (importList.Count > 0)
            {
                string targetPath = Path.GetDirectoryName(filename);

                foreach (var importObject in importList)
                {
                    XmlElement importElement = importObject as XmlElement;
                    if (importElement != null && importElement.HasAttribute("file"))
                    {
                        //Find the parent already so we don't have to deal wtih it later
                        XmlElement parentElement = importElement.ParentNode as XmlElement;
                        // An Import that is the root element has no element parent and is skipped.
                        if (parentElement != null)
                        {
                            ImportFile(targetPath, importElement, parentElement);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
