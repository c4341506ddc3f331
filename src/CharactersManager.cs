/*
 * Keeps one shared roster of LegoCharacter objects, built from CharactersFactory and given saved
 * unlock times from DataManager when Instance is first read. Unlocking a character writes the
 * whole roster back under one key, and lookups read the same in-memory list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharactersManager
{
    private static CharactersManager _instance = null;

    public static CharactersManager Instance
    {
        get 
        {
            // The manager is created on first access, and every later call returns that same
            // object.
            if ( _instance == null )
                {
                    _instance = new CharactersManager();                
                }
            
                return _instance;
        }
    }

    List<LegoCharacter> allCharacters;

    string allCharactersKey = "/CharactersManagerAllCharacters";

    protected CharactersManager()
    {
        allCharacters = CharactersFactory.allCharacters();

        // The saved list only supplies unlock times. The factory list stays the roster, and stored
        // entries are matched to it with Equals; one the roster no longer holds is skipped.
        List<LegoCharacter> storedCharacters = DataManager.loadEntityAtPath<List<LegoCharacter>>(allCharactersKey);

        if (storedCharacters != null) 
        {
            foreach(var storedCharacter in storedCharacters)
            {
                if (storedCharacter.unlockedAt.HasValue)
                {
                    allCharacters.Find(x=>x.Equals(storedCharacter))?.unlockCharacterAt((DateTime)storedCharacter.unlockedAt);
                }
            }
        }
    }

	public void unlockCharacter(LegoCharacter character)
	{
        // The change is saved only if character is an object held in allCharacters, such as one
        // from characterForID, because the save writes that list.
        character.unlockCharacter();

        saveAllCharacters();
	}

    public LegoCharacter characterForID(LegoCharacterID characterID)
    {
        foreach (var character in allCharacters) 
        {
            // Returns the first match; on no match it logs and returns null.
            if (character.characterID.Equals(characterID))
            {
                return character;
            }
        }

        Debug.Log("Warning: Did not found character with ID: " + characterID);
     
        return null;
    }

    public List<LegoCharacter> allLegoCharacters()
    {
        // This is the live list, so a caller's changes alter the roster and the next save.
        return allCharacters;
    }

    public List<LegoCharacter> allActiveCharacters(Location location = Location.None){
        // Keeps only characters with at least one mission at the location, which defaults to
        // None.
        return allCharacters.FindAll(x=>MissionsManager.Instance.missionsForCharacter(x, location).Count > 0);
    }

    void saveAllCharacters()
    {
        DataManager.saveEntityAtPath(allCharacters, allCharactersKey);
    }

    // debugging 
    #region
    public void resetCharactersProgress()
    {
        DataManager.deleteEntryAtPath(allCharactersKey);

        // Rebuilding drops unlocks held in memory, and the save then stores the fresh roster under
        // the same key.
        allCharacters = CharactersFactory.allCharacters();

        saveAllCharacters();
    }
    #endregion
   
}
