using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using UnityEngine;

namespace Components.Battle.Scripts
{
    /// <summary>
    /// The battle scene's manager: its camera, and whether a battle is going on. When a battle ends,
    /// the views that were showing when it began get AfterBattle.
    /// </summary>
    public class BattleManager : MonoBehaviour
    {
        public static BattleManager Instance { get; private set; }
        public static bool IsBattleActive { get; private set; }
        public Camera BattleCamera;
        private BaseViewModel[] _viewsBeforeBattle = new BaseViewModel[0];

        private void Awake()
        {
            Instance = this;
        }

        private void OnEnable()
        {
            NetworkFactory.AddSubEventListener(SubEventCode.战斗_开始, On战斗_开始);
            NetworkFactory.AddSubEventListener(SubEventCode.战斗_结束, On战斗_结束);
        }

        private void OnDisable()
        {
            NetworkFactory.RemoveSubEventListener(SubEventCode.战斗_开始, On战斗_开始);
            NetworkFactory.RemoveSubEventListener(SubEventCode.战斗_结束, On战斗_结束);
            IsBattleActive = false;
        }

        private void On战斗_开始(EventData response)
        {
            IsBattleActive = true;
            _viewsBeforeBattle = FindObjectsOfType<BaseViewModel>().Where(v => v.View != null && v.View.IsVisible).ToArray();
        }

        private void On战斗_结束(EventData response)
        {
            IsBattleActive = false;
            foreach (var view in _viewsBeforeBattle)
            {
                view.RunAfterBattle();
            }
            _viewsBeforeBattle = new BaseViewModel[0];
        }
    }
}
