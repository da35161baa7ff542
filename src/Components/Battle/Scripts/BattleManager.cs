using UnityEngine;

namespace Components.Battle.Scripts
{
    /// <summary>The battle scene's manager: its camera, and whether a battle is going on.</summary>
    public class BattleManager : MonoBehaviour
    {
        public static BattleManager Instance { get; private set; }
        public static bool IsBattleActive { get; private set; }
        public Camera BattleCamera;

        private void Awake()
        {
            Instance = this;
        }
    }
}
