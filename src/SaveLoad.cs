/*
 * Stores GameData with BinaryFormatter in one of two files under Application.persistentDataPath,
 * chosen by isDailyChallenge: the daily-challenge file or the main save. SaveExists checks only
 * the main save. Load returns null when the chosen file is missing.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class SaveLoad 
{
	const string SAVE_FILE_NAME = "/game.dat";
	const string DAILY_FILE_NAME = "/daily.dat";
	
	public static bool SaveExists
	{
		get { return File.Exists(Application.persistentDataPath + SAVE_FILE_NAME); }
	}
	
	public static void Save(GameData savedGame, bool isDailyChallenge)
	{
		BinaryFormatter bf = new BinaryFormatter();
		using FileStream file = File.Create (Application.persistentDataPath + (isDailyChallenge ? DAILY_FILE_NAME : SAVE_FILE_NAME));
		bf.Serialize (file, savedGame);
	}

	public static void Delete(bool isDailyChallenge)
	{
		File.Delete(Application.persistentDataPath + (isDailyChallenge ? DAILY_FILE_NAME : SAVE_FILE_NAME));
	}
	
	public static GameData Load(bool isDailyChallenge)
	{
		if (File.Exists(Application.persistentDataPath + (isDailyChallenge ? DAILY_FILE_NAME : SAVE_FILE_NAME)))
		{
			BinaryFormatter bf = new BinaryFormatter();
			using FileStream file = File.Open(Application.persistentDataPath + (isDailyChallenge ? DAILY_FILE_NAME : SAVE_FILE_NAME), FileMode.Open);
			return (GameData)bf.Deserialize(file);
		}

		return null;
	}

}
