/*
 * Records the player's character from the player-info sub-event, while enabled.
 */
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using UnityEngine;

/// <summary>The player's hero: its character, from the player-info event (key 2, the character id).</summary>
public class HeroManager : MonoBehaviour
{
    public static CharacterObject CharacterMeta { get; private set; }

    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.玩家信息, On玩家信息);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.玩家信息, On玩家信息);
    }

    private void On玩家信息(EventData response)
    {
        // Without key 2, CharacterMeta keeps its previous value.
        if (GameUtils.TryReadDic(response.Parameters, 2, out int characterId))
        {
            // Null when no character in ItemList has that id.
            CharacterMeta = CharacterObject.ItemList.FirstOrDefault(c => c.Id == characterId);
        }
    }
}
