/*
 * Saves and loads objects as files under Application.persistentDataPath. Saving turns the object
 * into compressed JSON with FullSerializer, writes that string with BinaryFormatter to a scratch
 * file, and then moves or replaces it onto the target path. Loading reverses these steps, with a
 * binder that lets only a string come out of the stream. The entity methods log a failure, report
 * it to AnalyticsManager and rethrow it. The raw byte helpers do neither and pass file errors
 * straight to the caller.
 */
using System;
using FullSerializer;
using I2.Loc.SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;


public class DataManager
{
	/// <summary>
	/// Suffix of the scratch file a save writes before moving it onto the real file.
	/// </summary>
	private const string TEMP_FILE_SUFFIX = ".temp";
	private static readonly fsSerializer _serializer = new fsSerializer();

	/// <summary>
	/// Resolves only the type name of System.String. Any other type named in the stream throws, so
	/// Deserialize can return nothing but a string.
	/// </summary>
	private sealed class StringOnlyBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			if (typeName == typeof(string).FullName)
			{
				return typeof(string);
			}
			throw new SerializationException("Unexpected type in entity file: " + typeName);
		}
	}

	/// <summary>
	/// A null entity, or a null or empty path, logs and returns without touching any file.
	/// </summary>
	public static void saveEntityAtPath<T>(T entity, string path)
	{
		if (path == null || entity == null || path.Length == 0)
		{
			Debug.Log("Error saving entity: Cant be empty!");
			return;
		}
		// The path is appended without a separator, so callers include the leading slash
		// themselves.
		string fullPath = Application.persistentDataPath + path;
		string temporaryFilePath = fullPath + TEMP_FILE_SUFFIX;
		// Clears a scratch file left behind by an earlier interrupted save.
		DeleteFileIfExists(temporaryFilePath);
		FileStream file = null;
		try
		{
			fsData resultfsData = null;
			_serializer.TrySerialize<T>(entity, out resultfsData);
			string output = fsJsonPrinter.CompressedJson(resultfsData);
			entity = default(T);

			// The formatter writes the JSON string itself, so loading reads back a single string.
			BinaryFormatter bf = new BinaryFormatter();
				
			file = File.Create (temporaryFilePath);
			bf.Serialize(file, output);
			file.Close();
			file = null;
			// Replace swaps the new file in without deleting the previous one first; it needs an
			// existing target.
			if (File.Exists (fullPath))
				File.Replace (temporaryFilePath, fullPath, null);
			else
				File.Move (temporaryFilePath, fullPath);
			DeleteFileIfExists (temporaryFilePath);
		}
		catch (Exception ex)
		{
			// The cleanup and logging are wrapped, so a failure there cannot hide the original
			// exception, which is rethrown. The file at fullPath keeps its previous contents.
			try
			{
				if (file != null)
				file.Close();

				DeleteFileIfExists (temporaryFilePath);
			
				string errorDescription = string.Format ("Failed to save entity of type {0} to {1} in {2}: {3}",
					typeof(T).Name, 
					path, 
					Application.loadedLevelName, 
					ex.Message);
			
				Debug.Log(errorDescription);
				AnalyticsManager.Instance.LogError ("saveEntityAtPathError", errorDescription, ex);
			} 
			catch (Exception)
			{}
			throw ex;
		}
	}

	/// <summary>
	/// Returns default(T) when no file exists at the path; any read, binder or JSON failure is
	/// logged, reported and rethrown.
	/// </summary>
	public static T loadEntityAtPath<T>(string path)
	{
		// Makes Mono's serializer use reflection instead of generated code when BinaryFormatter
		// runs.
		Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		T result;
		result = default(T); 
		string fullPath = Application.persistentDataPath + path;
		if (File.Exists (fullPath))
		{
			// The file is opened before the try block, so the finally block can close it on every
			// outcome.
			FileStream file = File.Open(fullPath, FileMode.Open);

			try
			{
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new StringOnlyBinder();
				string entityFileString = (string)bf.Deserialize(file);
				
				fsData resultfsData = fsJsonParser.Parse(entityFileString);
				fsResult status = _serializer.TryDeserialize<T>(resultfsData, out result);
				// A file whose JSON does not fit T is reported like a damaged one.
				if (status.Failed)
					throw new Exception(status.FormattedMessages);
			}
			catch (Exception ex)
			{
				try
				{
					string errorDescription = string.Format ("Failed loading entity of type {0} to {1} in {2}: {3}",
					                                         typeof(T).Name, 
					                                         path, 
					                                         Application.loadedLevelName, 
					                                         ex.Message);

					Debug.Log(errorDescription);

					AnalyticsManager.Instance.LogError ("saveEntityAtPathError", errorDescription, ex);
				} 
				catch (Exception)
				{}
				throw ex;
			}
			finally
			{
				file.Close();
			}
		}
		return result;
	}

	/// <summary>
	/// Removes the scratch file as well, so a later save starts clean.
	/// </summary>
	public static void deleteEntryAtPath(string path)
	{
		string fullPath = Application.persistentDataPath + path;
		DeleteFileIfExists (fullPath);
		DeleteFileIfExists (fullPath + TEMP_FILE_SUFFIX);
	}

	/// <summary>
	/// Delete errors are swallowed, so callers never see a failure from this helper.
	/// </summary>
	static void DeleteFileIfExists (string fullPath)
	{
		try
		{
			if (File.Exists (fullPath))
			{
				File.Delete (fullPath);
			}
		}
		catch (Exception) { }
	}

	/// <summary>
	/// File.ReadAllBytes throws when the file is missing; no fallback is applied.
	/// </summary>
	public static byte[] loadFile(string filename)
	{
		return File.ReadAllBytes (Application.persistentDataPath + filename);
	}

	public static string saveFile(string filename, byte[] bytes)
	{
		string url = Application.persistentDataPath + filename;
		File.WriteAllBytes (url, bytes);
		return url;
	}

	/// <summary>
	/// Unlike the other methods, this one inserts the separator itself, so it takes a bare file
	/// name.
	/// </summary>
	public static bool fileExists (string filename)
	{
		return File.Exists (Application.persistentDataPath + "/" + filename);
	}

}
