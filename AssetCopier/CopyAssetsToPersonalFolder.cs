/*
 * Copies the app's bundled assets into the personal folder, recreating the asset directory tree
 * there. The public entry point starts a recursive walk at the asset root and turns any exception
 * into a CopyResult. A path whose listing has no children is opened and copied as a file;
 * otherwise its folder is created and each child is visited in turn.
 */
using System;
using System.IO;
using Android.Content;
using Android.Content.Res;

namespace AssetCopier
{
	public static class CopyAssetsToPersonalFolder
	{
	    public static CopyResult LoadAssetsToPersonalFolder(AssetManager Assets, Context context)
	    {
	        try
	        {
	            CopyAssets(Assets,"");
	        }
	        catch (IOException)
	        {
	            // Every IOException, whatever its cause, is reported as OutOfDiskSpace.
	            return CopyResult.OutOfDiskSpace;
	        }
	        catch (Exception)
	        {
	            return CopyResult.GenericError;
	        }
	        return CopyResult.Success;
	    }

	    private static void CopyAssets(AssetManager Assets, string path)
	    {
	        var assets = Assets.List(path);
	        
	        if (assets.Length == 0)
	            CopyFile(Assets, path);
	        else
	        {
	            string fullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), path);

	            if (!Directory.Exists(fullPath))
	            { 
	                Directory.CreateDirectory(fullPath);
	            }
	            for (int i = 0; i < assets.Length; ++i)
	                CopyAssets(Assets, Path.Combine(path, assets[i]));
	        }    
	    }

	    private static void CopyFile(AssetManager Assets, string filename)
	    {
	        // FileMode.Create overwrites any file already at the destination, so repeated runs
	        // replace earlier copies.
	        using (var asset = Assets.Open(filename))
	        using (var dest = new FileStream(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename), FileMode.Create, FileAccess.Write))
	        {
	            asset.CopyTo(dest);
	        }
	    }
	}
}
