/*
 * Builds the full catalogue of ship parts as a fresh list of Part objects, with every value
 * hard-coded. The entries are grouped by name prefix into ten families, and each family has a
 * core, at least one engine and at least one left and right wing. Each Part gets a name, a
 * ModelSegmentType, four numbers and a flag. Within each type the numbers follow fixed shapes:
 * guns use only the first number, engines only the third, and flaps only the second. The flag is
 * true on fourteen entries, all of them in the EscapePod family.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds no state, so the catalogue depends only on the literals inside getAllParts.
/// </summary>
public class PartsFactory {
    /// <summary>
    /// Does nothing, and no instance is needed, because getAllParts is static and reads no fields.
    /// </summary>
    public PartsFactory() {
    }

    /// <summary>
    /// Returns 205 parts in the order of the Add calls below, so a part's index is its position
    /// here. Inserting or removing a line shifts the index of every entry after it. The same name
    /// and values are rebuilt on every call, so no state carries over between calls.
    /// </summary>
    static public List<Part> getAllParts() {
        // A new list with new Part objects is made on every call, so a caller that edits or
        // reorders its copy does not change what the next caller gets.
        List<Part> allParts = new List<Part>();
        // The two EscapePod cores take identical arguments. Pirate, Tie and XW also pair a Core
        // with a Core_Connectors entry this way, so keep both members of a pair in step when
        // tuning.
        allParts.Add(new Part("EscapePod_Core_Connectors", ModelSegmentType.Core, 0, 2, 0, 4, true));
        allParts.Add(new Part("EscapePod_Core", ModelSegmentType.Core, 0, 2, 0, 4, true));
        // Engine entries put their only non-zero value in the third number, ranging from 1 to 4
        // across the whole table, and zero everywhere else.
        allParts.Add(new Part("EscapePod_Engine_02", ModelSegmentType.Engine, 0, 0, 1, 0, true));
        allParts.Add(new Part("EscapePod_Engine_03", ModelSegmentType.Engine, 0, 0, 1, 0, true));
        // Among the EscapePod engines, the flag turns false for _04, _05 and _06, which have
        // higher third values (2, 2, 3) than the flagged ones (all 1).
        allParts.Add(new Part("EscapePod_Engine_04", ModelSegmentType.Engine, 0, 0, 2, 0, false));
        allParts.Add(new Part("EscapePod_Engine_05", ModelSegmentType.Engine, 0, 0, 2, 0, false));
        allParts.Add(new Part("EscapePod_Engine_06", ModelSegmentType.Engine, 0, 0, 3, 0, false));
        allParts.Add(new Part("EscapePod_Engine", ModelSegmentType.Engine, 0, 0, 1, 0, true));
        // Flap entries, one in each of five families, all take 0, 0.5f, 0, 0. The 0.5f is the only
        // non-whole value in the table and is written as a float literal.
        allParts.Add(new Part("EscapePod_Flap", ModelSegmentType.Flap, 0, 0.5f, 0, 0, true));
        // Gun entries put their only non-zero value in the first number, ranging from 1 to 3, and
        // leave the other three at zero.
        allParts.Add(new Part("EscapePod_Gun_02", ModelSegmentType.Gun, 1, 0, 0, 0, true));
        allParts.Add(new Part("EscapePod_Gun_03", ModelSegmentType.Gun, 2, 0, 0, 0, true));
        // The flag is false from Gun_04 onward, so only Gun_02 and Gun_03 are flagged among the
        // EscapePod guns.
        allParts.Add(new Part("EscapePod_Gun_04", ModelSegmentType.Gun, 2, 0, 0, 0, false));
        allParts.Add(new Part("EscapePod_Gun_05", ModelSegmentType.Gun, 2, 0, 0, 0, false));
        allParts.Add(new Part("EscapePod_Gun_06", ModelSegmentType.Gun, 3, 0, 0, 0, false));
        // Wing entries always have a zero first number and at least 1 in both the second and
        // fourth. Only the first three EscapePod left wings are flagged.
        allParts.Add(new Part("EscapePod_L_Wing_02", ModelSegmentType.L_Wing, 0, 1, 0, 1, true));
        allParts.Add(new Part("EscapePod_L_Wing_03", ModelSegmentType.L_Wing, 0, 1, 0, 1, true));
        allParts.Add(new Part("EscapePod_L_Wing_04", ModelSegmentType.L_Wing, 0, 1, 0, 1, true));
        allParts.Add(new Part("EscapePod_L_Wing_05", ModelSegmentType.L_Wing, 0, 1, 0, 1, false));
        allParts.Add(new Part("EscapePod_L_Wing_06", ModelSegmentType.L_Wing, 0, 1, 0, 1, false));
        // The _07 and _08 wings take 2 in the second number, where the rest of this family's wings
        // take 1.
        allParts.Add(new Part("EscapePod_L_Wing_07", ModelSegmentType.L_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("EscapePod_L_Wing_08", ModelSegmentType.L_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("EscapePod_L_Wing_09", ModelSegmentType.L_Wing, 0, 1, 0, 1, false));
        // Every R_Wing line mirrors an L_Wing line of the same family and suffix, with the same
        // numbers and flag. That holds for all families in this table, so a change to one side
        // must be made to the other as well.
        allParts.Add(new Part("EscapePod_R_Wing_02", ModelSegmentType.R_Wing, 0, 1, 0, 1, true));
        allParts.Add(new Part("EscapePod_R_Wing_03", ModelSegmentType.R_Wing, 0, 1, 0, 1, true));
        allParts.Add(new Part("EscapePod_R_Wing_04", ModelSegmentType.R_Wing, 0, 1, 0, 1, true));
        allParts.Add(new Part("EscapePod_R_Wing_05", ModelSegmentType.R_Wing, 0, 1, 0, 1, false));
        allParts.Add(new Part("EscapePod_R_Wing_06", ModelSegmentType.R_Wing, 0, 1, 0, 1, false));
        allParts.Add(new Part("EscapePod_R_Wing_07", ModelSegmentType.R_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("EscapePod_R_Wing_08", ModelSegmentType.R_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("EscapePod_R_Wing_09", ModelSegmentType.R_Wing, 0, 1, 0, 1, false));
        // From here to the end every flag is false. OB1 has a single core with no connectors
        // variant, and it uses only the fourth number (2).
        allParts.Add(new Part("OB1_Core", ModelSegmentType.Core, 0, 0, 0, 2, false));
        allParts.Add(new Part("OB1_Engine_02", ModelSegmentType.Engine, 0, 0, 2, 0, false));
        allParts.Add(new Part("OB1_Engine_03", ModelSegmentType.Engine, 0, 0, 3, 0, false));
        allParts.Add(new Part("OB1_Engine_04", ModelSegmentType.Engine, 0, 0, 2, 0, false));
        allParts.Add(new Part("OB1_Engine_05", ModelSegmentType.Engine, 0, 0, 2, 0, false));
        allParts.Add(new Part("OB1_Engine_06", ModelSegmentType.Engine, 0, 0, 3, 0, false));
        // The unsuffixed name comes after its numbered siblings here, as in most groups. The order
        // is the order of the lines, not alphabetical, and anything reading by index depends on
        // it.
        allParts.Add(new Part("OB1_Engine", ModelSegmentType.Engine, 0, 0, 2, 0, false));
        // Same flap values as the EscapePod flap. Only the flag differs.
        allParts.Add(new Part("OB1_Flap", ModelSegmentType.Flap, 0, 0.5f, 0, 0, false));
        allParts.Add(new Part("OB1_Gun_02", ModelSegmentType.Gun, 1, 0, 0, 0, false));
        allParts.Add(new Part("OB1_Gun_03", ModelSegmentType.Gun, 1, 0, 0, 0, false));
        allParts.Add(new Part("OB1_Gun_04", ModelSegmentType.Gun, 1, 0, 0, 0, false));
        allParts.Add(new Part("OB1_Gun_05", ModelSegmentType.Gun, 2, 0, 0, 0, false));
        allParts.Add(new Part("OB1_Gun_06", ModelSegmentType.Gun, 2, 0, 0, 0, false));
        allParts.Add(new Part("OB1_Gun", ModelSegmentType.Gun, 1, 0, 0, 0, false));
        // OB1 wings alternate between 2 and 3 in the second number. _04, _06 and _10 take 3, and
        // their right-hand mirrors match.
        allParts.Add(new Part("OB1_L_Wing_02", ModelSegmentType.L_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("OB1_L_Wing_03", ModelSegmentType.L_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("OB1_L_Wing_04", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("OB1_L_Wing_05", ModelSegmentType.L_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("OB1_L_Wing_06", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("OB1_L_Wing_07", ModelSegmentType.L_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("OB1_L_Wing_08", ModelSegmentType.L_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("OB1_L_Wing_09", ModelSegmentType.L_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("OB1_L_Wing_10", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("OB1_L_Wing", ModelSegmentType.L_Wing, 0, 2, 0, 1, false));
        // Right-hand OB1 wings, matching the left-hand block value for value.
        allParts.Add(new Part("OB1_R_Wing_02", ModelSegmentType.R_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("OB1_R_Wing_03", ModelSegmentType.R_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("OB1_R_Wing_04", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("OB1_R_Wing_05", ModelSegmentType.R_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("OB1_R_Wing_06", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("OB1_R_Wing_07", ModelSegmentType.R_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("OB1_R_Wing_08", ModelSegmentType.R_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("OB1_R_Wing_09", ModelSegmentType.R_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("OB1_R_Wing_10", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("OB1_R_Wing", ModelSegmentType.R_Wing, 0, 2, 0, 1, false));
        // Both Pirate cores put 6 in the fourth number, the highest fourth value in the table,
        // shared only with SS_Core.
        allParts.Add(new Part("Pirate_Core_Connectors", ModelSegmentType.Core, 0, 0, 0, 6, false));
        allParts.Add(new Part("Pirate_Core", ModelSegmentType.Core, 0, 0, 0, 6, false));
        // Pirate engines step from 1 up to 2 at _05 and _06.
        allParts.Add(new Part("Pirate_Engine_02", ModelSegmentType.Engine, 0, 0, 1, 0, false));
        allParts.Add(new Part("Pirate_Engine_03", ModelSegmentType.Engine, 0, 0, 1, 0, false));
        allParts.Add(new Part("Pirate_Engine_04", ModelSegmentType.Engine, 0, 0, 1, 0, false));
        allParts.Add(new Part("Pirate_Engine_05", ModelSegmentType.Engine, 0, 0, 2, 0, false));
        allParts.Add(new Part("Pirate_Engine_06", ModelSegmentType.Engine, 0, 0, 2, 0, false));
        allParts.Add(new Part("Pirate_Flap", ModelSegmentType.Flap, 0, 0.5f, 0, 0, false));
        // Pirate guns are all 2 except _05 and _06, which take 3.
        allParts.Add(new Part("Pirate_Gun_02", ModelSegmentType.Gun, 2, 0, 0, 0, false));
        allParts.Add(new Part("Pirate_Gun_03", ModelSegmentType.Gun, 2, 0, 0, 0, false));
        allParts.Add(new Part("Pirate_Gun_04", ModelSegmentType.Gun, 2, 0, 0, 0, false));
        allParts.Add(new Part("Pirate_Gun_05", ModelSegmentType.Gun, 3, 0, 0, 0, false));
        allParts.Add(new Part("Pirate_Gun_06", ModelSegmentType.Gun, 3, 0, 0, 0, false));
        allParts.Add(new Part("Pirate_Gun", ModelSegmentType.Gun, 2, 0, 0, 0, false));
        // Unlike the families above, some Pirate wings carry a value in the third number. For
        // example, _03 is 0, 1, 2, 2, with 2 in the slot that engines use.
        allParts.Add(new Part("Pirate_L_Wing_02", ModelSegmentType.L_Wing, 0, 1, 0, 2, false));
        allParts.Add(new Part("Pirate_L_Wing_03", ModelSegmentType.L_Wing, 0, 1, 2, 2, false));
        // _04 is the only Pirate wing with 1 in the fourth number. The others take 2.
        allParts.Add(new Part("Pirate_L_Wing_04", ModelSegmentType.L_Wing, 0, 1, 1, 1, false));
        allParts.Add(new Part("Pirate_L_Wing_05", ModelSegmentType.L_Wing, 0, 1, 1, 2, false));
        allParts.Add(new Part("Pirate_L_Wing_06", ModelSegmentType.L_Wing, 0, 1, 2, 2, false));
        allParts.Add(new Part("Pirate_L_Wing_07", ModelSegmentType.L_Wing, 0, 1, 0, 2, false));
        allParts.Add(new Part("Pirate_L_Wing_08", ModelSegmentType.L_Wing, 0, 2, 0, 2, false));
        allParts.Add(new Part("Pirate_L_Wing", ModelSegmentType.L_Wing, 0, 1, 1, 2, false));
        // Right-hand Pirate wings, each matching its left-hand line, including _04's 1 in the
        // fourth number.
        allParts.Add(new Part("Pirate_R_Wing_02", ModelSegmentType.R_Wing, 0, 1, 0, 2, false));
        allParts.Add(new Part("Pirate_R_Wing_03", ModelSegmentType.R_Wing, 0, 1, 2, 2, false));
        allParts.Add(new Part("Pirate_R_Wing_04", ModelSegmentType.R_Wing, 0, 1, 1, 1, false));
        allParts.Add(new Part("Pirate_R_Wing_05", ModelSegmentType.R_Wing, 0, 1, 1, 2, false));
        allParts.Add(new Part("Pirate_R_Wing_06", ModelSegmentType.R_Wing, 0, 1, 2, 2, false));
        allParts.Add(new Part("Pirate_R_Wing_07", ModelSegmentType.R_Wing, 0, 1, 0, 2, false));
        allParts.Add(new Part("Pirate_R_Wing_08", ModelSegmentType.R_Wing, 0, 2, 0, 2, false));
        allParts.Add(new Part("Pirate_R_Wing", ModelSegmentType.R_Wing, 0, 1, 1, 2, false));
        // The Tie cores, like VT_Core, have 1 in the third number alongside the fourth, so a core
        // can carry more than one non-zero value.
        allParts.Add(new Part("Tie_Core_Connectors", ModelSegmentType.Core, 0, 0, 1, 2, false));
        allParts.Add(new Part("Tie_Core", ModelSegmentType.Core, 0, 0, 1, 2, false));
        allParts.Add(new Part("Tie_Engine_02", ModelSegmentType.Engine, 0, 0, 1, 0, false));
        allParts.Add(new Part("Tie_Engine_03", ModelSegmentType.Engine, 0, 0, 1, 0, false));
        allParts.Add(new Part("Tie_Engine_04", ModelSegmentType.Engine, 0, 0, 1, 0, false));
        allParts.Add(new Part("Tie_Engine_05", ModelSegmentType.Engine, 0, 0, 2, 0, false));
        allParts.Add(new Part("Tie_Engine_06", ModelSegmentType.Engine, 0, 0, 2, 0, false));
        allParts.Add(new Part("Tie_Flap", ModelSegmentType.Flap, 0, 0.5f, 0, 0, false));
        // The numbered guns are spelled with an upper-case TIE_ prefix, while Tie_Gun and the rest
        // of the group use Tie_. Each string is stored exactly as written, so an ordinal
        // comparison on the prefix treats the two spellings as different.
        allParts.Add(new Part("TIE_Gun_02", ModelSegmentType.Gun, 2, 0, 0, 0, false));
        allParts.Add(new Part("TIE_Gun_03", ModelSegmentType.Gun, 2, 0, 0, 0, false));
        allParts.Add(new Part("TIE_Gun_04", ModelSegmentType.Gun, 1, 0, 0, 0, false));
        allParts.Add(new Part("TIE_Gun_05", ModelSegmentType.Gun, 3, 0, 0, 0, false));
        allParts.Add(new Part("TIE_Gun_06", ModelSegmentType.Gun, 3, 0, 0, 0, false));
        allParts.Add(new Part("Tie_Gun", ModelSegmentType.Gun, 1, 0, 0, 0, false));
        // Tie wings take 3 or 4 in the second number. _04 and _05 are the two with 4.
        allParts.Add(new Part("Tie_L_Wing_02", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("Tie_L_Wing_03", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("Tie_L_Wing_04", ModelSegmentType.L_Wing, 0, 4, 0, 1, false));
        allParts.Add(new Part("Tie_L_Wing_05", ModelSegmentType.L_Wing, 0, 4, 0, 1, false));
        allParts.Add(new Part("Tie_L_Wing_06", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("Tie_L_Wing_07", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("Tie_L_Wing_08", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("Tie_L_Wing_09", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("Tie_L_Wing", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        // Right-hand Tie wings, mirroring the left block.
        allParts.Add(new Part("Tie_R_Wing_02", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("Tie_R_Wing_03", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("Tie_R_Wing_04", ModelSegmentType.R_Wing, 0, 4, 0, 1, false));
        allParts.Add(new Part("Tie_R_Wing_05", ModelSegmentType.R_Wing, 0, 4, 0, 1, false));
        allParts.Add(new Part("Tie_R_Wing_06", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("Tie_R_Wing_07", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("Tie_R_Wing_08", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("Tie_R_Wing_09", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("Tie_R_Wing", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        // XW cores follow the paired Core and Core_Connectors pattern, with 4 in the fourth
        // number.
        allParts.Add(new Part("XW_Core_Connectors", ModelSegmentType.Core, 0, 0, 0, 4, false));
        allParts.Add(new Part("XW_Core", ModelSegmentType.Core, 0, 0, 0, 4, false));
        // XW engines take 3 or 4, the highest engine values here together with AW's 4.
        allParts.Add(new Part("XW_Engine_02", ModelSegmentType.Engine, 0, 0, 3, 0, false));
        allParts.Add(new Part("XW_Engine_03", ModelSegmentType.Engine, 0, 0, 3, 0, false));
        allParts.Add(new Part("XW_Engine_04", ModelSegmentType.Engine, 0, 0, 4, 0, false));
        allParts.Add(new Part("XW_Engine_05", ModelSegmentType.Engine, 0, 0, 4, 0, false));
        allParts.Add(new Part("XW_Engine_06", ModelSegmentType.Engine, 0, 0, 4, 0, false));
        allParts.Add(new Part("XW_Engine", ModelSegmentType.Engine, 0, 0, 3, 0, false));
        allParts.Add(new Part("XW_Flap", ModelSegmentType.Flap, 0, 0.5f, 0, 0, false));
        // XW guns follow the same 2/3 split as the Pirate guns: 3 only for _05 and _06.
        allParts.Add(new Part("XW_Gun_02", ModelSegmentType.Gun, 2, 0, 0, 0, false));
        allParts.Add(new Part("XW_Gun_03", ModelSegmentType.Gun, 2, 0, 0, 0, false));
        allParts.Add(new Part("XW_Gun_04", ModelSegmentType.Gun, 2, 0, 0, 0, false));
        allParts.Add(new Part("XW_Gun_05", ModelSegmentType.Gun, 3, 0, 0, 0, false));
        allParts.Add(new Part("XW_Gun_06", ModelSegmentType.Gun, 3, 0, 0, 0, false));
        allParts.Add(new Part("XW_Gun", ModelSegmentType.Gun, 2, 0, 0, 0, false));
        // XW wings use 4 for _02, _05 and _09 and 3 for the rest. The right-hand block repeats
        // that pattern.
        allParts.Add(new Part("XW_L_Wing_02", ModelSegmentType.L_Wing, 0, 4, 0, 1, false));
        allParts.Add(new Part("XW_L_Wing_03", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("XW_L_Wing_04", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("XW_L_Wing_05", ModelSegmentType.L_Wing, 0, 4, 0, 1, false));
        allParts.Add(new Part("XW_L_Wing_06", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("XW_L_Wing_07", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("XW_L_Wing_08", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("XW_L_Wing_09", ModelSegmentType.L_Wing, 0, 4, 0, 1, false));
        allParts.Add(new Part("XW_L_Wing", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("XW_R_Wing_02", ModelSegmentType.R_Wing, 0, 4, 0, 1, false));
        allParts.Add(new Part("XW_R_Wing_03", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("XW_R_Wing_04", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("XW_R_Wing_05", ModelSegmentType.R_Wing, 0, 4, 0, 1, false));
        allParts.Add(new Part("XW_R_Wing_06", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("XW_R_Wing_07", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("XW_R_Wing_08", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("XW_R_Wing_09", ModelSegmentType.R_Wing, 0, 4, 0, 1, false));
        allParts.Add(new Part("XW_R_Wing", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        // AW_Core has three non-zero numbers (6, 2, 3). The AW family has no flap and lists only
        // an _02 wing pair.
        allParts.Add(new Part("AW_Core", ModelSegmentType.Core, 0, 6, 2, 3, false));
        allParts.Add(new Part("AW_Engine_02", ModelSegmentType.Engine, 0, 0, 4, 0, false));
        allParts.Add(new Part("AW_Engine", ModelSegmentType.Engine, 0, 0, 4, 0, false));
        allParts.Add(new Part("AW_Gun", ModelSegmentType.Gun, 2, 0, 0, 0, false));
        allParts.Add(new Part("AW_L_Wing_02", ModelSegmentType.L_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("AW_R_Wing_02", ModelSegmentType.R_Wing, 0, 2, 0, 1, false));
        // The EF family has no gun or flap entries, only a core, engines and wings.
        allParts.Add(new Part("EF_Core", ModelSegmentType.Core, 0, 0, 0, 4, false));
        allParts.Add(new Part("EF_Engine_02", ModelSegmentType.Engine, 0, 0, 1, 0, false));
        allParts.Add(new Part("EF_Engine_03", ModelSegmentType.Engine, 0, 0, 3, 0, false));
        allParts.Add(new Part("EF_Engine", ModelSegmentType.Engine, 0, 0, 1, 0, false));
        // EF wings _02 to _04 carry 3 in the third number. The unsuffixed EF_L_Wing has 0 there
        // and 2 in the fourth.
        allParts.Add(new Part("EF_L_Wing_02", ModelSegmentType.L_Wing, 0, 2, 3, 2, false));
        allParts.Add(new Part("EF_L_Wing_03", ModelSegmentType.L_Wing, 0, 3, 3, 1, false));
        allParts.Add(new Part("EF_L_Wing_04", ModelSegmentType.L_Wing, 0, 3, 3, 1, false));
        allParts.Add(new Part("EF_L_Wing", ModelSegmentType.L_Wing, 0, 3, 0, 2, false));
        // Right-hand EF wings, mirroring the left ones value for value.
        allParts.Add(new Part("EF_R_Wing_02", ModelSegmentType.R_Wing, 0, 2, 3, 2, false));
        allParts.Add(new Part("EF_R_Wing_03", ModelSegmentType.R_Wing, 0, 3, 3, 1, false));
        allParts.Add(new Part("EF_R_Wing_04", ModelSegmentType.R_Wing, 0, 3, 3, 1, false));
        allParts.Add(new Part("EF_R_Wing", ModelSegmentType.R_Wing, 0, 3, 0, 2, false));
        // SS has a single core, no flap and two guns that both take 2.
        allParts.Add(new Part("SS_Core", ModelSegmentType.Core, 0, 0, 0, 6, false));
        allParts.Add(new Part("SS_Engine", ModelSegmentType.Engine, 0, 0, 2, 0, false));
        allParts.Add(new Part("SS_Gun_02", ModelSegmentType.Gun, 2, 0, 0, 0, false));
        allParts.Add(new Part("SS_Gun", ModelSegmentType.Gun, 2, 0, 0, 0, false));
        // As with EF, most SS wings carry 2 in the third number, but _04 has 0. The unsuffixed
        // wing is the only SS wing with 2 in the fourth.
        allParts.Add(new Part("SS_L_Wing_02", ModelSegmentType.L_Wing, 0, 2, 2, 1, false));
        allParts.Add(new Part("SS_L_Wing_03", ModelSegmentType.L_Wing, 0, 4, 2, 1, false));
        allParts.Add(new Part("SS_L_Wing_04", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("SS_L_Wing", ModelSegmentType.L_Wing, 0, 3, 2, 2, false));
        allParts.Add(new Part("SS_R_Wing_02", ModelSegmentType.R_Wing, 0, 2, 2, 1, false));
        allParts.Add(new Part("SS_R_Wing_03", ModelSegmentType.R_Wing, 0, 4, 2, 1, false));
        allParts.Add(new Part("SS_R_Wing_04", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("SS_R_Wing", ModelSegmentType.R_Wing, 0, 3, 2, 2, false));
        // SSpeeder uses one core with 3 in the fourth number and a single engine at 1.
        allParts.Add(new Part("SSpeeder_Core", ModelSegmentType.Core, 0, 0, 0, 3, false));
        allParts.Add(new Part("SSpeeder_Engine", ModelSegmentType.Engine, 0, 0, 1, 0, false));
        allParts.Add(new Part("SSpeeder_Gun_02", ModelSegmentType.Gun, 2, 0, 0, 0, false));
        allParts.Add(new Part("SSpeeder_Gun", ModelSegmentType.Gun, 1, 0, 0, 0, false));
        // SSpeeder wings take 3 for _02 and _03 and 2 for _04 and the unsuffixed one.
        allParts.Add(new Part("SSpeeder_L_Wing_02", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("SSpeeder_L_Wing_03", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("SSpeeder_L_Wing_04", ModelSegmentType.L_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("SSpeeder_L_Wing", ModelSegmentType.L_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("SSpeeder_R_Wing_02", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("SSpeeder_R_Wing_03", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("SSpeeder_R_Wing_04", ModelSegmentType.R_Wing, 0, 2, 0, 1, false));
        allParts.Add(new Part("SSpeeder_R_Wing", ModelSegmentType.R_Wing, 0, 2, 0, 1, false));
        // The VT family is the smallest: a core, one engine and one wing pair. These are the final
        // entries, so parts added after them get the highest indices.
        allParts.Add(new Part("VT_Core", ModelSegmentType.Core, 0, 0, 1, 2, false));
        allParts.Add(new Part("VT_Engine_02", ModelSegmentType.Engine, 0, 0, 2, 0, false));
        allParts.Add(new Part("VT_L_Wing", ModelSegmentType.L_Wing, 0, 3, 0, 1, false));
        allParts.Add(new Part("VT_R_Wing", ModelSegmentType.R_Wing, 0, 3, 0, 1, false));
        // The caller receives the only reference to this list.
        return allParts;
    }
}
