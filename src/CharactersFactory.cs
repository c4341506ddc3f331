/*
 * Builds the fixed roster of characters as a new list on each call. Each entry is one
 * LegoCharacter with a display name, two further name strings, and a group string of Good, Dark,
 * Scum or empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CharactersFactory 
{

	
	/// <summary>
	/// Every call constructs a fresh list and fresh character objects, so a caller that edits or
	/// reorders the result does not affect other callers. It returns 68 entries, each with a
	/// distinct LegoCharacterID, in the order they are added below.
	/// </summary>
	public static List<LegoCharacter> allCharacters()
	{
		
		List<LegoCharacter> characters = new List<LegoCharacter>();
		
		// The fourth string usually repeats the ID's name, but not here, where it reads
		// A-WingPilot with a hyphen. Look it up by the stored value, not by one built from the
		// enum name.
		characters.Add(new LegoCharacter(LegoCharacterID.AWingPilot, "A-Wing Pilot", "AWingPilot", "A-WingPilot", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.AdmiralAckbar, "Admiral Ackbar", "AdmiralAckbar", "AdmiralAckbar", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.AnakinSkywalker, "Anakin Skywalker", "AnakinSkywalker", "AnakinSkywalker", "Good"));
		
		// The third string is PLACE_HOLDER here while the fourth keeps the ID name.
		// GrandMoffTarkin, SithWitch and the three MiniFig entries follow the same pattern.
		characters.Add(new LegoCharacter(LegoCharacterID.Astomech_1, "PLACE HOLDER", "PLACE_HOLDER", "Astomech_1", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.BB8, "BB-8", "BB8", "BB8", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.BobaFett, "Boba Fett", "BobaFett", "BobaFett", "Scum"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.C3PO, "C3PO", "C3PO", "C3PO", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.CaptainPhasma, "Captain Phasma", "CaptainPhasma", "CaptainPhasma", "Dark"));
		
		// The third string is not always spelled like the ID: chewbacca, obi-wan and r2d2 are
		// lowercase, and obi-wan is also shortened.
		characters.Add(new LegoCharacter(LegoCharacterID.Chewbacca, "Chewbacca", "chewbacca", "Chewbacca", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.CloneTrooper, "Clone Trooper", "CloneTrooper", "CloneTrooper", "Dark"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.DarthVader, "Darth Vader", "DarthVader", "DarthVader", "Dark"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.Dengar, "Dengar", "Dengar", "Dengar", "Scum"));
		
        // This entry and the next share a display name, so a display name does not identify an
        // entry; only the ID does. The three Han Solo entries and the pairs of Gang Member, Poe
        // Dameron, Storm Trooper and Leia entries do the same.
        characters.Add(new LegoCharacter(LegoCharacterID.EmperorPalpatine_Era2, "Emperor Palatine", "EmperorPalpatine_Era2", "EmperorPalpatine_Era2", "Dark"));

        characters.Add(new LegoCharacter(LegoCharacterID.EmperorPalpatine, "Emperor Palatine", "EmperorPalpatine", "EmperorPalpatine", "Dark"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.Finn, "Finn", "Finn", "Finn", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.GangMember_1, "Gang Member", "GangMember_1", "GangMember_1", "Scum"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.GangMember_2, "Gang Member", "GangMember_2", "GangMember_2", "Scum"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.GrandMoffTarkin, "PLACE HOLDER", "PLACE_HOLDER", "GrandMoffTarkin", "Dark"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.HanSolo_old, "Han Solo", "HanSolo_old", "HanSolo_old", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.HanSoloYoung, "Han Solo", "HanSoloYoung", "HanSoloYoung", "Good"));
		
		// Hero_05 and PirateGroundCrew show PLACE HOLDER as their display name but keep their own
		// third string.
		characters.Add(new LegoCharacter(LegoCharacterID.Hero_05, "PLACE HOLDER", "Hero_05", "Hero_05", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.ImperialCrew, "Imperial Crew", "ImperialCrew", "ImperialCrew", "Dark"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.JangoFett, "Jango Fett", "JangoFett", "JangoFett", "Scum"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.JarJarBinks, "Jar Jar Binks", "JarJarBinks", "JarJarBinks", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.Jawa, "Jawa", "Jawa", "Jawa", "Scum"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.Kanaan, "Kanaan", "Kanaan", "Kanaan", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.KyloRen, "Kylo Ren", "KyloRen", "KyloRen", "Dark"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.LeiaOld, "Leia", "LeiaOld", "LeiaOld", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.LukeSkywalker, "Luke Skywalker", "LukeSkywalker", "LukeSkywalker", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.MaceWindu, "Mace Windu", "MaceWindu", "MaceWindu", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.MasterYoda, "Yoda", "MasterYoda", "MasterYoda", "Good"));
		
		// The three MiniFig entries pass an empty group string, so they fall in none of the Good,
		// Dark and Scum groups used elsewhere in this list.
		characters.Add(new LegoCharacter(LegoCharacterID.MiniFig_01, "PLACE HOLDER", "PLACE_HOLDER", "MiniFig_01", ""));
		
		characters.Add(new LegoCharacter(LegoCharacterID.MiniFig_02, "PLACE HOLDER", "PLACE_HOLDER", "MiniFig_02", ""));
		
		characters.Add(new LegoCharacter(LegoCharacterID.MiniFig_03, "PLACE HOLDER", "PLACE_HOLDER", "MiniFig_03", ""));
		
		characters.Add(new LegoCharacter(LegoCharacterID.ObieWanKenobi, "Obi-Wan Kenobi", "obi-wan", "ObieWanKenobi", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.PirateGroundCrew, "PLACE HOLDER", "PirateGroundCrew", "PirateGroundCrew", "Good"));
		
		// Group strings are set entry by entry and do not follow the names; both pirate entries
		// and RogerBattleDroid are Good.
		characters.Add(new LegoCharacter(LegoCharacterID.PirateTrooper, "Pirate Trooper", "PirateTrooper", "PirateTrooper", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.PoeDameron_2, "Poe Dameron", "PoeDameron_2", "PoeDameron_2", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.PoeDameron, "Poe Dameron", "PoeDameron", "PoeDameron", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.R2D2, "R2D2", "r2d2", "R2D2", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.Rey, "Rey", "Rey", "Rey", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.RogerBattleDroid, "Battle Droid", "RogerBattleDroid", "RogerBattleDroid", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.Sabine, "Sabine", "Sabine", "Sabine", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.SithWitch, "Sith Witch", "PLACE_HOLDER", "SithWitch", "Dark"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.StormTrooper_1, "Storm Trooper", "StormTrooper_1", "StormTrooper_1", "Dark"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.StormTrooper_2, "Storm Trooper", "StormTrooper_2", "StormTrooper_2", "Dark"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.TieCrewman, "Tie Crewman", "TieCrewman", "TieCrewman", "Dark"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.TieOfficer, "Tie Officer", "TieOfficer", "TieOfficer", "Dark"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.TiePilot, "Tie Pilot", "TiePilot", "TiePilot", "Dark"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.XWingPilot, "X-wing Pilot", "XWingPilot", "XWingPilot", "Good"));
		
		// The list is not sorted: after XWingPilot it starts again with FlameTrooper. Code that
		// needs a sorted order or a search by position has to sort the result first.
		characters.Add(new LegoCharacter(LegoCharacterID.FlameTrooper, "Flame Trooper", "FlameTrooper", "FlameTrooper", "Dark"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.HanSolo_Hoth, "Han Solo", "HanSolo_Hoth", "HanSolo_Hoth", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.JakkuScavenger, "Jakku Scavenger", "JakkuScavenger", "JakkuScavenger", "Scum"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.LorSanTekka, "Lor San Tekka", "LorSanTekka", "LorSanTekka", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.Luke_Hoth, "Luke", "Luke_Hoth", "Luke_Hoth", "Good"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.SnowTrooper, "Snow Trooper", "SnowTrooper", "SnowTrooper", "Dark"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.UnkarPlutt, "Unkar Plutt", "UnkarPlutt", "UnkarPlutt", "Scum"));
		
		characters.Add(new LegoCharacter(LegoCharacterID.Wampa, "Wampa", "Wampa", "Wampa", "Scum"));
		
		// Ezra through Kallus, eight entries in a row, also have an empty group string.
		characters.Add(new LegoCharacter(LegoCharacterID.Ezra, "Ezra", "Ezra", "Ezra", ""));
		
		characters.Add(new LegoCharacter(LegoCharacterID.Rowan, "Rowan", "Rowan", "Rowan", ""));
		
		characters.Add(new LegoCharacter(LegoCharacterID.Kordi, "Kordi", "Kordi", "Kordi", ""));

		characters.Add(new LegoCharacter(LegoCharacterID.Zander, "Zander", "Zander", "Zander", ""));
		
		characters.Add(new LegoCharacter(LegoCharacterID.Naare, "Naare", "Naare", "Naare", ""));
		
		characters.Add(new LegoCharacter(LegoCharacterID.Zeb, "Zeb", "Zeb", "Zeb", ""));
		
		characters.Add(new LegoCharacter(LegoCharacterID.Hera, "Hera", "Hera", "Hera", ""));
		
		characters.Add(new LegoCharacter(LegoCharacterID.Kallus, "Kallus", "Kallus", "Kallus", ""));
		
		// Inquisitor and Leia_Era2 return to the named groups after that empty-group run.
		characters.Add(new LegoCharacter(LegoCharacterID.Inquisitor, "Inquisitor", "Inquisitor", "Inquisitor", "Dark"));
						
		characters.Add(new LegoCharacter(LegoCharacterID.Leia_Era2, "Leia", "Leia_Era2", "Leia_Era2", "Good"));

		// The caller owns the returned list; nothing here keeps a reference to it.
		return characters;
	}

}
