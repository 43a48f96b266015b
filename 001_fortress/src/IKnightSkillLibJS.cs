using System.Collections.Generic;

/// <summary>
/// The knight skill library's calls into the script side of the game (KnightSkillLibJSImpl).
/// </summary>
public interface IKnightSkillLibJS
{
    /// <summary>
    /// The player's researched techs as a flat list of id, level pairs.
    /// </summary>
    List<int> GetPlayerTechInfo();
}
