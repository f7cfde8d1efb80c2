/*
 * Collects static helpers for file work. There are readers and writers for files in Unity's
 * persistent data folder, and an editor reader for the project's asset folder. It also turns a
 * tab-separated header line into column indices and copies a folder tree recursively. Each path is
 * built by joining the base folder, "/" and the given name.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public static class FileManager  {
	public static StreamWriter OpenWriteFile( string fileName )
	{
		string path = Application.persistentDataPath + "/" + fileName;
		
		// File.CreateText creates the file or truncates an existing one; the caller must dispose
		// the returned writer.
		return File.CreateText(path );
	}

	public static StreamReader OpenReadFile( string fileName )
	{
		string path = Application.persistentDataPath + "/" + fileName;
		
		// A missing file gives null rather than an exception, so callers must check the result
		// before reading.
		if ( File.Exists( path ) )
		{
			return new StreamReader(path); 
		}
		else
		{
			return null;
		}
		
	}


	/// <summary>
	/// Opens the read file use at editting.
	/// </summary>
	/// <returns>The read file in editor.</returns>
	/// <param name="fileName">File name.</param>
	public static StreamReader OpenReadFileInEditor( string fileName )
	{
		// In the editor, Application.dataPath is the project's Assets folder, so this reads source
		// files rather than saved data.
		string path =  Application.dataPath  + "/" + fileName;
		
		if ( File.Exists( path ) )
		{
			return new StreamReader(path); 
		}
		else
		{
			return null;
		}
		
	}

	public static bool DeleteFile( string fileName ){
		string path = Application.persistentDataPath + "/" + fileName;
		
		if ( File.Exists( path ) )
		{
			File.Delete( path );
			return true;
		}
		else
		{
			Debug.Log ("Don't find the file");
			return false;
		}
		
	}


	//read the line in the left to the property.
	public static void IdentifyProperty(string propertyLine , Dictionary <string , int > propertyDict ){
		// Each column's lowercased name is looked up and mapped to its position. For example,
		// "Name\tHP" sets "name" to 0 and "hp" to 1. Dictionary keys must therefore be lowercase.
		// Unknown columns are only logged, and keys missing from the line keep their previous
		// values.
		string[] properties = propertyLine.Split('\t' );
		string propertyItem = string.Empty;
		for(int i = 0; i < properties.Length; i++)
		{
			propertyItem = properties[i].ToLower();
			if(propertyDict.ContainsKey(propertyItem))
			{
				propertyDict[propertyItem] = i;
			}
			else
			{
				Debug.LogError("Don't Contain Property:" + propertyItem);
			}
		}
	}

	/// <summary>
	///  copy folder from asset src path to dst path
	/// </summary>
	/// <param name="srcPath">Source path.</param>
	/// <param name="dstPath">Dst path.</param>
	public static void CopyFilesFromFolder( string srcPath, string dstPath ){
		string[] files = Directory.GetFiles(srcPath);
		foreach (string sourceFile in files)
		{
			// The Substring cuts off srcPath and one separator to leave the relative name. This
			// assumes srcPath has no trailing slash.
			string destFileName = dstPath + "/" + sourceFile.Substring(srcPath.Length + 1);
			//直接拷贝文件
			if (File.Exists(destFileName))
			{
				File.Copy(sourceFile, destFileName, true); //直接覆盖同名文件
			}
			else
			{
				File.Copy(sourceFile, destFileName);//不覆盖同名文件
			}
		}
	}

	/// <summary>
	/// Creates the destination if needed, copies this level's files, and then recurses into each
	/// subfolder with the matching destination path.
	/// </summary>
	public static void CopyFolder( string srcPath, string dstPath ){
		if(!Directory.Exists(srcPath)){
			Debug.LogError("Can't find source folder:"+ srcPath);
			return;
		}
		if (!Directory.Exists(dstPath))
		{
			Directory.CreateDirectory(dstPath);
		}
		
		//处理当前目录下站的文件
		CopyFilesFromFolder(srcPath,dstPath);
		
		//递归调用，处理子级目录下的文件
		string[] dirs = Directory.GetDirectories(srcPath);
		foreach (string dir in dirs)
		{
			string destDir = dstPath + "/" + dir.Substring(srcPath.Length + 1);
			CopyFolder(dir, destDir);
		}
	}


}
